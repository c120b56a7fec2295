/*
 * Loads a ScriptableObject from a Resources path and returns its sprite if it is a
 * GameSpriteHolder; an empty path, a failed load or any other asset type returns null.
 */
using UnityEngine;

public class SmallerCardResLoad {
    public static Sprite GetSprite(string path) {
        if (!string.IsNullOrEmpty(path)) {
            ScriptableObject t_ScriptableObject = Resources.Load<ScriptableObject>(path);
            if (null != t_ScriptableObject) {
                GameSpriteHolder t_GameSpriteHolder = t_ScriptableObject as GameSpriteHolder;
                if (null != t_GameSpriteHolder) {
                    return t_GameSpriteHolder.pSprite;
                }
            }
        }

        return null;
    }
}
