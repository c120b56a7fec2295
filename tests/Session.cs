// Drives the player as a process, as a person at the console would: one command, then the screen it prints.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public sealed class Session : IDisposable
{
    readonly Process m_Process;
    public readonly string SaveDir;
    public List<string> Screen = new List<string>();

    // a fresh save folder, or one a test filled in
    public Session(string saveDir = null, Dictionary<string, string> save = null)
    {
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
        info.Environment["UNITY_RANDOM_SEED"] = "7";
        m_Process = Process.Start(info);
        m_Process.ErrorDataReceived += (s, e) => { };
        m_Process.BeginErrorReadLine();
        ReadScreen();
    }

    void ReadScreen()
    {
        Screen = new List<string>();
        string line;
        while ((line = m_Process.StandardOutput.ReadLine()) != null && !line.StartsWith("-- t="))
        {
            Screen.Add(line);
        }
        Assert.NotNull(line);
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
        string line = Screen.FirstOrDefault(l => l.Split(": ")[0].EndsWith(pathEnd));
        return line?.Substring(line.IndexOf(": ") + 2);
    }

    public bool Shows(string part) { return Screen.Any(l => l.Contains(part)); }

    public Dictionary<string, string> Save()
    {
        return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(SaveDir, "PlayerPrefs.json")));
    }

    // closes the input as a person leaving would: the game quits and saves
    public List<string> Close()
    {
        m_Process.StandardInput.Close();
        List<string> rest = m_Process.StandardOutput.ReadToEnd().Split('\n').ToList();
        m_Process.WaitForExit(20000);
        return rest;
    }

    public void Dispose()
    {
        if (!m_Process.HasExited)
        {
            m_Process.Kill();
        }
    }
}
