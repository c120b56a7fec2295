/*
 * Gives each MonoBehaviour subclass one shared instance. Instance uses the cached object, then any
 * instance already in the scene, and otherwise creates a new GameObject. Init runs only for an
 * object created this way.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
    protected MonoSingleton() { }


    private static T m_Instance;

    public static T Instance {
        get {
            if (m_Instance == null) {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null) {
                    GameObject singleton = new GameObject("Singleton of " + typeof(T));
                    m_Instance = singleton.AddComponent(typeof(T)) as T;
                    m_Instance.Init();
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Only the first instance to wake registers itself and survives scene loads; later copies stay
    /// but are not used by Instance.
    /// </summary>
    void Awake() {
        if (m_Instance == null) {
            m_Instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
    public virtual void Init() { }

    void OnApplicationQuit() {
        m_Instance = null;
    }
}
