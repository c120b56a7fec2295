/*
 * Returns the held mScriptableObject cast to T, or null when it is of another type.
 */
using UnityEngine;

public partial class ResScriptableObject
{
    public T GetScriptableObject<T>() where T : ScriptableObject
    {
        return mScriptableObject as T;
    }
}
