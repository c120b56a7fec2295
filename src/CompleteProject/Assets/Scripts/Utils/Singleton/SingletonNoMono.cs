/*
 * Lazily builds one shared T with its parameterless constructor; the lock stops concurrent first
 * calls from creating two.
 */
using UnityEngine;

public class SingletonNoMono<T> where T : new() {
    private static T mInstance = default(T);
    private static object _lock = new object();

    public static T Instance {
        get {
            lock (_lock) {
                if (mInstance == null) {
                    mInstance = new T();
                }
            }
            return mInstance;
        }
    }
}
