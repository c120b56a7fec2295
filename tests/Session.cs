// Drives the player as a process, as a person at the console would: one command, then the screen it prints.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One player process per session; Dispose kills it and deletes the save folder only if the session
/// made it.
/// </summary>
public sealed class Session : IDisposable
{
    public const string Board = "MainPanel/ParkingSpace/SmallerCardGame(Clone)/DragPanel/";

    readonly Process m_Process;
    readonly bool m_OwnsDir;
    public readonly string SaveDir;
    public List<string> Screen = new List<string>();
    public float Time;

    // a fresh save folder, or one a test filled in
    public Session(string saveDir = null, Dictionary<string, string> save = null)
    {
        m_OwnsDir = saveDir == null;
        // A GUID folder keeps the saves of separate sessions apart.
        SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "mcd-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveDir);
        if (save != null)
        {
            File.WriteAllText(Path.Combine(SaveDir, "PlayerPrefs.json"), Newtonsoft.Json.JsonConvert.SerializeObject(save));
        }
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        info.Environment["PLAYERPREFS_DIR"] = SaveDir;
        // A fixed seed gives the same random draws on every run.
        info.Environment["UNITY_RANDOM_SEED"] = "7";
        m_Process = Process.Start(info);
        // Standard error is read and dropped so a full error pipe never blocks the player.
        m_Process.ErrorDataReceived += (s, e) => { };
        m_Process.BeginErrorReadLine();
        // The player prints a first screen before any command.
        ReadScreen();
    }

    // a whole save (Load needs every key) of a player past the tutorial, with the given values changed
    public static Dictionary<string, string> SaveWith(params (string Key, object Value)[] changes)
    {
        Dictionary<string, string> save = new Dictionary<string, string>
        {
            ["CarMaxLevel"] = "1", ["pLevel"] = "1", ["pExp"] = "0", ["levelNum"] = "1", ["GuidStep"] = "4",
            ["freeTurnTableTimes"] = "3", ["DisCountLvl"] = "0", ["BufferLvl"] = "0", ["Gain"] = "0", ["incomeTimer"] = "0",
            ["DisRecord"] = "0", ["allCoin"] = "0", ["IsGuid"] = "1", ["pMusic"] = "1", ["isFiveIncome"] = "0",
            ["istwoIncome"] = "0", ["pCarType"] = "1", ["CarStr"] = "4|1:1|0|0|0", ["GetStr"] = "",
            ["pListShopCar"] = string.Join(",", Enumerable.Range(1, 50).Select(i => i + "|0")),
            ["Coin"] = "0", ["Diamond"] = "0", ["Day"] = DateTime.Now.ToString("yyyy-MM-dd"),
        };
        foreach ((string key, object value) in changes)
        {
            // Invariant culture writes decimals with '.' whatever the machine's culture is.
            save[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        return save;
    }

    void ReadScreen()
    {
        Screen = new List<string>();
        string line;
        // A screen ends at a line like "-- t=12.5s"; null means the process closed its output, and
        // the assert then fails.
        while ((line = m_Process.StandardOutput.ReadLine()) != null && !line.StartsWith("-- t="))
        {
            Screen.Add(line);
        }
        Assert.NotNull(line);
        // "-- t=12.5s" gives "12.5s", then 12.5.
        Time = float.Parse(line.Substring(5).TrimEnd('s'), CultureInfo.InvariantCulture);
    }

    public List<string> Do(string command)
    {
        m_Process.StandardInput.WriteLine(command);
        m_Process.StandardInput.Flush();
        ReadScreen();
        return Screen;
    }

    // the text of the first line whose path ends with the given one
    public string Text(string pathEnd)
    {
        // The path is the part before the first ": "; null when no line matches.
        string line = Screen.FirstOrDefault(l => l.Split(": ")[0].EndsWith(pathEnd));
        return line?.Substring(line.IndexOf(": ") + 2);
    }

    public bool Shows(string part) { return Screen.Any(l => l.Contains(part)); }

    // the levels of the cars on the board, in order
    public List<int> Cars()
    {
        // Sorted by level, not by place on the board.
        return Screen.Where(l => l.StartsWith(Board + "NumNode/") && l.Contains("/Img/Text: "))
            .Select(l => int.Parse(l.Substring(l.IndexOf(": ") + 2))).OrderBy(n => n).ToList();
    }

    // the path of the first card on the board that shows the given picture (Card99 gift box, Card98 ad box)
    public string Card(string picture)
    {
        string line = Screen.FirstOrDefault(l => l.StartsWith(Board + "DgNode/") && l.EndsWith("/Ani/Img: " + picture));
        return line?.Substring(0, line.IndexOf("/Ani/Img"));
    }

    // waits in steps until the screen shows what the test waits for
    public bool WaitFor(Func<bool> until, float step, int steps)
    {
        // until() is checked before each wait and once more at the end.
        for (int i = 0; i < steps && !until(); i++)
        {
            Do("wait " + step.ToString(CultureInfo.InvariantCulture));
        }
        return until();
    }

    // races as a person would: reads the race line after short waits, taps once when the road ahead gets short
    // (then not again until the car is on a long straight); stops when the race line goes or until() holds
    public void Race(bool tap, Func<bool> until, int steps = 400)
    {
        // After one tap, no other until a stretch of 6 or more is ahead.
        bool armed = true;
        double wait = 0.2;
        for (int i = 0; i < steps && !until(); i++)
        {
            Do("wait " + wait.ToString("0.0", CultureInfo.InvariantCulture));
            string race = Screen.FirstOrDefault(l => l.StartsWith("race: "));
            if (race == null || until())
            {
                return;
            }
            // A race line without "road ahead <number>" makes the parse throw.
            double ahead = double.Parse(Regex.Match(race, @"road ahead ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
            wait = 0.2;
            if (tap && armed && ahead < 4)
            {
                armed = false;
                Do("tap");
            }
            else if (ahead >= 6)
            {
                armed = true;
                // The wait grows with the road ahead, cut to tenths and at least 0.2: 20 ahead
                // gives 16/7×10 = 22.8, so 2.2 s; 6 ahead gives 0.2 s.
                wait = Math.Max(0.2, Math.Floor((ahead - 4) / 7 * 10) / 10);
            }
        }
    }

    public Dictionary<string, string> Save()
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(SaveDir, "PlayerPrefs.json")));
    }

    /// <summary>
    /// Each read waits up to 20 s for the process to end.
    /// </summary>
    public bool Exited => m_Process.WaitForExit(20000);

    // closes the input as a person leaving would: the game quits and saves
    public List<string> Close()
    {
        // Closing the input throws IOException if the process has already gone.
        try { m_Process.StandardInput.Close(); } catch (IOException) { }
        List<string> rest = m_Process.StandardOutput.ReadToEnd().Split('\n').ToList();
        m_Process.WaitForExit(20000);
        return rest;
    }

    public void Dispose()
    {
        // Kill throws on an exited process, hence the check.
        if (!m_Process.HasExited)
        {
            m_Process.Kill();
        }
        m_Process.WaitForExit(5000);
        if (m_OwnsDir)
        {
            // A folder still in use is left behind.
            try { Directory.Delete(SaveDir, true); } catch (IOException) { }
        }
    }
}
