// The start: makes the first scene (an "EventSystem" and the object with LoadGame), runs frames, turns typed
// commands into touches and keys, and after each prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const string Help = "commands: click PATH | drag PATH TOPATH | tap | key Escape | wait SECONDS | focus off|on | quit";

    public static void Main()
    {
        // UTF-8 output keeps non-ASCII UI text, such as the Chinese shop labels, readable when
        // printed.
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("LoadGame").AddComponent<LoadGame>();
        Engine.Frame();
        PrintScreen();
        string line;
        // QuitRequested is tested before reading, so no further line is consumed after a quit.
        // ReadLine returns null at end of input, which also ends the loop.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Trim with RemoveEmptyEntries tolerates repeated spaces. A blank line gives an empty
            // array, which reaches the null case below.
            Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            PrintScreen();
        }
        // At end of input the engine is quit here too, so both ways out pass through Engine.Quit.
        if (!Engine.QuitRequested)
        {
            Engine.Quit();
        }
        Console.WriteLine("quit");
    }

    static void Run(string[] cmd)
    {
        // Each when guard checks the argument count and format. A known command with bad arguments
        // falls to default and is reported as unknown.
        switch (cmd.FirstOrDefault())
        {
            case "click" when cmd.Length == 2:
                GameObject target = Find(cmd[1]);
                if (target != null && !Engine.Click(target))
                {
                    Console.WriteLine("nothing to click at " + cmd[1]);
                }
                Engine.Frame();
                break;
            case "drag" when cmd.Length == 3:
                GameObject from = Find(cmd[1]), to = Find(cmd[2]);
                if (from != null && to != null && !Engine.Drag(from, to.transform.position))
                {
                    Console.WriteLine("nothing to drag at " + cmd[1]);
                }
                Engine.Frame();
                break;
            case "tap" when cmd.Length == 1:
                Engine.Tap(Vector2.zero);
                Engine.Frame();
                break;
            // Enum.TryParse is case-sensitive here, so "escape" is rejected. A number such as "27"
            // still parses, as that KeyCode value.
            case "key" when cmd.Length == 2 && Enum.TryParse(cmd[1], out KeyCode key):
                Engine.Key(key);
                Engine.Frame();
                break;
            // InvariantCulture makes "0.5" parse the same under any locale. Negative values are
            // rejected, and unlike the other commands no Frame call follows.
            case "wait" when cmd.Length == 2 && float.TryParse(cmd[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0:
                Engine.Run(seconds);
                break;
            case "focus" when cmd.Length == 2 && (cmd[1] == "on" || cmd[1] == "off"):
                Engine.Focus(cmd[1] == "on");
                Engine.Frame();
                break;
            case "quit" when cmd.Length == 1:
                Engine.Quit();
                break;
            case null:
                Console.WriteLine("empty command; " + Help);
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(' ', cmd) + "; " + Help);
                break;
        }
    }

    // PATH below the canvas; name[n] picks the n-th (from 0) of same-named siblings
    static GameObject Find(string path)
    {
        // The search starts at the canvas, and each segment looks only at direct children,
        // inactive ones included. A path such as "/" has no segments and returns the canvas
        // itself.
        Transform t = UIManage.Instance.pCanvas.transform;
        foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            int open = part.LastIndexOf('[');
            string name = part;
            int index = 0;
            // Traced for "Button[12]": open is 6, and Substring(7, 10 - 6 - 2 = 2) gives "12".
            // open > 0 keeps a bare "[3]" as a literal name. A failed parse leaves index 0 and
            // uses the whole part as the name.
            if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index))
            {
                name = part.Substring(0, open);
            }
            // Skip(index).FirstOrDefault gives null when fewer than index + 1 siblings share the
            // name, and that ends the search with a message.
            t = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.name == name).Skip(index).FirstOrDefault();
            if (t == null)
            {
                Console.WriteLine("no object at " + path);
                return null;
            }
        }
        return t.gameObject;
    }

    static void PrintScreen()
    {
        PrintTexts(UIManage.Instance.pCanvas.transform, "");
        CarCharacter car = PlayerManager.Instance.p_CarCharacter;
        if (car != null && car.gameObject.activeInHierarchy && UIManage.Instance.GetPanel("GamePanel").gameObject.activeSelf)
        {
            Vector3 p = car.transform.position;
            // Heading reads "right" once forward.x exceeds forward.z, which is past 45 degrees of
            // yaw. At 60 degrees, forward is about (0.87, 0, 0.50).
            Console.WriteLine("race: car at {0:F1}, {1:F1} heading {2}, road ahead {3}, fog {4}", p.x, p.z,
                car.transform.forward.x > car.transform.forward.z ? "right" : "forward", RoadAhead(car.transform), RenderSettings.fogColor);
        }
        foreach (AudioSource s in Engine.SceneObjects().Select(g => g.GetComponent<AudioSource>()).Where(s => s != null && s.isPlaying && s.clip != null))
        {
            Console.WriteLine("playing: " + s.clip.name);
        }
        Console.WriteLine("-- t={0:F2}s", Time.time);
    }

    // how far the road goes on straight ahead of the car
    static string RoadAhead(Transform car)
    {
        // Probes every 0.5 units from 0 to 30, 61 probes in all. Each probe uses the same downward
        // ray as CarCharacter's off-road check: start 1 unit up, length 2. A first miss at d =
        // 12.5 prints "12.5", and "0.0" means the car is already off the road.
        for (float d = 0; d <= 30; d += 0.5f)
        {
            if (!Physics.Raycast(car.position + car.forward * d + Vector3.up, Vector3.down, out RaycastHit hit, 2))
            {
                return d.ToString("F1", CultureInfo.InvariantCulture);
            }
        }
        return "30+";
    }

    static void PrintTexts(Transform parent, string prefix)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform c = parent.GetChild(i);
            // activeSelf is tested before recursing, so an inactive child hides its whole subtree,
            // even where descendants are active.
            if (!c.gameObject.activeSelf)
            {
                continue;
            }
            // A duplicate name gets an index counted over all siblings, inactive ones included,
            // which matches Find. For siblings Item, Item (inactive), Item, the last prints as
            // Item[2].
            int same = Enumerable.Range(0, parent.childCount).Count(j => parent.GetChild(j).name == c.name);
            int index = Enumerable.Range(0, i).Count(j => parent.GetChild(j).name == c.name);
            string path = prefix + c.name + (same > 1 ? "[" + index + "]" : "");
            Text text = c.GetComponent<Text>();
            Image image = c.GetComponent<Image>();
            if (text != null && text.enabled)
            {
                Console.WriteLine(path + ": " + text.text.Replace("\n", " "));
            }
            else if (image != null && image.overrideSprite != null)
            {
                Console.WriteLine(path + ": " + image.overrideSprite.name);
            }
            PrintTexts(c, path + "/");
        }
    }
}
