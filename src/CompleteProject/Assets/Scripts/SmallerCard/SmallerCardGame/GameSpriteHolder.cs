/*
 * An asset type that carries a single Sprite reference.
 */
using UnityEngine;

public class GameSpriteHolder : ScriptableObject
{
    public Sprite pSprite;
}
