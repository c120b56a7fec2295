/*
 * An asset type that carries a single Sprite reference, shaped like GameSpriteHolder.
 */
using UnityEngine;

public class SpriteHolder : ScriptableObject
{
    public Sprite pSprite;
}
