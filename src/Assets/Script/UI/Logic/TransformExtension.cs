/*
 * Lets a Transform call RCUILogic.AddGetComponent as an extension method, passing itself on.
 */
using UnityEngine;

public static class TransformExtension
{
    public static T AddGetComponent<T>(this Transform trans) where T : MonoBehaviour
    {
        return RCUILogic.AddGetComponent<T>(trans);
    }
}
