// Stand-in for Unity's static services (UnityEngine): Time, Input, Debug, Application, PlayerPrefs (kept in a
// file), Physics, LayerMask, RenderSettings.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, whatever the frame took, unlike Unity,
        /// which reports the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return Engine.s_Time; } }
    }

    public enum KeyCode { None, Escape, Space, Return }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        internal static bool s_MouseDown;
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        /// <summary>
        /// Only the left button counts, and it reads the same flag as GetMouseButtonDown, which
        /// EndFrame clears, unlike Unity, where it stays true for every frame the button is held.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_MouseDown; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return s_Touches; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        // the host may set touches that last
        public static void SetTouches(params Touch[] touches) { s_Touches = touches; }

        internal static void EndFrame()
        {
            s_MouseDown = false;
            s_Keys.Clear();
            if (s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began)
            {
                s_Touches = new Touch[0];
            }
        }
    }

    // the game's log goes to the standard error, the screen to the standard output
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("exception: " + e); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static void Quit() { Engine.Quit(); }
    }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Only "Character" maps to layer 8 and every other name gives 0 here, while Unity returns
        /// -1 for a name that has no layer.
        /// </summary>
        public static int NameToLayer(string name) { return name == "Character" ? 8 : 0; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Engine.Raycast(ray, out hit, maxDistance); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            return Engine.Raycast(new Ray(origin, direction), out hit, maxDistance);
        }
    }

    // kept in PlayerPrefs.json in the folder PLAYERPREFS_DIR names (default: the user's local data folder)
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Prefs;

        public static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MergeCarDrift");
                }
                return Path.Combine(dir, "PlayerPrefs.json");
            }
        }

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (s_Prefs == null)
                {
                    s_Prefs = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return s_Prefs;
            }
        }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static string GetString(string key, string def = "") { return Prefs.TryGetValue(key, out string v) ? v : def; }
        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
        public static int GetInt(string key, int def = 0) { return Prefs.TryGetValue(key, out string v) && int.TryParse(v, out int r) ? r : def; }
        public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R"); }
        public static float GetFloat(string key, float def = 0) { return Prefs.TryGetValue(key, out string v) && float.TryParse(v, out float r) ? r : def; }
        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
        }
    }
}
