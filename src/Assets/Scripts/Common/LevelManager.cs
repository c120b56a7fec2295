/*
 * Level manager whose constructor and ShowLevel have empty bodies.
 */
using UnityEngine;

public class LevelManager
{
    public LevelManager() { }

    public void ShowLevel(int level) { }
}
