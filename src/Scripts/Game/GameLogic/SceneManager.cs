/*
 * Exposes the scene's component through Instance, which Awake sets, along with a texture array
 * assigned in the Inspector.
 */
using UnityEngine;
public class SceneManager : MonoBehaviour
{
    private static SceneManager mInstance = null;      //内部静态引用此类的一个实例
    public static SceneManager Instance    //公共静态属性，返回一个类的实例引用。
    {
        get { return mInstance; }
    }
    public Texture[] skinTex;
    private void Awake()
    {
        mInstance = this;
    }
}
