// Boots the game once in this process, as the player does: a fresh save folder and a fixed seed before anything
// touches PlayerPrefs or Random, the "EventSystem" object and the LoadGame object, then ~3 s of frames (loading to
// the main panel). The engine and the game keep static state: every in-process test class is in the "Engine"
// collection and sets up the state it needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public sealed class GameFixture : IDisposable
{
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "mcd-rules-" + Guid.NewGuid().ToString("N"));

    public GameFixture()
    {
        Directory.CreateDirectory(SaveDir);
        // Set before anything reads PlayerPrefs: the stub loads the file once and keeps it, so a
        // later change of folder would leave the old data in place.
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", SaveDir);
        Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "7");
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("LoadGame").AddComponent<LoadGame>();
        Engine.Frame();
        Engine.Run(3);
    }

    public static MainPanel Main => (MainPanel)UIManage.Instance.GetPanel("MainPanel");

    // the live (not destroyed) children of a transform
    public static List<Transform> Children(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c != null).ToList();
    }

    public void Dispose()
    {
        // A folder still in use only leaves files behind; it does not fail the test run.
        try { Directory.Delete(SaveDir, true); } catch (IOException) { }
    }
}

[CollectionDefinition("Engine")]
public class EngineCollection : ICollectionFixture<GameFixture> { }
