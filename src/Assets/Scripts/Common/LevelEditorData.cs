/*
 * Reads two JSON tables into dictionaries keyed by each row's ID. Level rows carry Data, Skin and
 * Weather strings, and build rows carry a Data string. Both loaders treat the first element of the
 * loaded JSON as the row array, and return null when loading yields nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LevelEditorData
{
    private const string LevelData_Path = "LevelData";
    private const string BuildData_Path = "LevelBuildData";

    public LevelEditorData()
    {
    }

    public static Dictionary<string, LevelData> LoadLevelData()
    {
        JsonData data = LoadJsonBase.LoadDataPath(LevelData_Path);
        if (data == null)
        {
            return null;
        }

        Dictionary<string, LevelData> dict = new Dictionary<string, LevelData>();
        // Rows are read from data[0], so the loaded JSON must hold its row array as the first
        // element. Each field is copied with ToString, so values stay as text.
        for (int i = 0; i < data[0].Count; i++)
        {
            LevelData lData = new LevelData();
            lData.ID = data[0][i]["ID"].ToString();
            lData.Data = data[0][i]["Data"].ToString();
            lData.Skin = data[0][i]["Skin"].ToString();
            lData.Weather = data[0][i]["Weather"].ToString();
            // Dictionary.Add throws on a repeated key, so every row ID must be unique within its
            // table.
            dict.Add(lData.ID, lData);
        }
        return dict;
    }

    public static Dictionary<string, LevelBuildData> LoadBuildData()
    {
        JsonData data = LoadJsonBase.LoadDataPath(BuildData_Path);
        if (data == null)
        {
            return null;
        }

        Dictionary<string, LevelBuildData> dict = new Dictionary<string, LevelBuildData>();
        for (int i = 0; i < data[0].Count; i++)
        {
            LevelBuildData lData = new LevelBuildData();
            lData.ID = data[0][i]["ID"].ToString();
            lData.Data = data[0][i]["Data"].ToString();
            // Build rows are keyed by the same IDs as level rows, and LevelSystem looks both up
            // with one ID.
            dict.Add(lData.ID, lData);
        }
        return dict;
    }
}

public class LevelData
{
    public string ID;
    public string Data;
    public string Skin;
    public string Weather;
}

public class LevelBuildData
{
    public string ID;
    public string Data;
}
