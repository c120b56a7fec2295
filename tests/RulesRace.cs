// The race's rules: level data, the two kinds of map LevelSystem builds, GamePanel's win/lose/record branches.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class RulesRace
{
    static ObjectPool Pool => ObjectPool.GetInstance();
    static GamePanel Game => (GamePanel)UIManage.Instance.GetPanel("GamePanel");
    static string Text(string path) => Game.transform.Find(path).GetComponent<Text>().text;
    static float Along(Transform t) => t.position.x + t.position.z; // the road runs forward (+z) and right (+x)

    // what a call put under the pool's parent; put back into the pool afterwards
    static List<Transform> Built(System.Action build)
    {
        HashSet<Transform> before = GameFixture.Children(Pool.poolGetParent).ToHashSet();
        build();
        return GameFixture.Children(Pool.poolGetParent).Where(c => !before.Contains(c)).ToList();
    }

    static void Clear(List<Transform> built) => built.Where(t => t != null && t.parent == Pool.poolGetParent).ToList().ForEach(t => Pool.RecycleObj(t.gameObject));

    [Fact]
    public void LevelDataHasEveryLevelTheGameAsksForWithItsRoadAndBuildings()
    {
        Dictionary<string, LevelData> levels = LevelEditorData.LoadLevelData();
        Dictionary<string, LevelBuildData> builds = LevelEditorData.LoadBuildData();
        Assert.Equal(("0|02|003|04|00", "1001", "0"), (levels["1"].Data, levels["1"].Skin, levels["1"].Weather));
        Assert.Equal("0|1|00|00|2", builds["1"].Data);
        foreach (int id in Enumerable.Range(1, 37).Concat(Enumerable.Range(101, 10)))
        {
            string last = levels[id.ToString()].Data.Split('|').Last();
            Assert.Equal(id < 100, last == "00" || last == "000");
            Assert.True(builds.ContainsKey(id.ToString()));
        }
        Assert.Null(LoadJsonBase.LoadDataPath("NoSuchData"));
    }

    [Fact]
    public void CommonLevelBuildsAJoinedRoadToTheFinishAndAnUnknownLevelNothing()
    {
        Assert.Empty(Built(() => LevelSystem.Instance.InitLevel("99", LevelStata.Common)));
        List<Transform> built = Built(() => LevelSystem.Instance.InitLevel("1", LevelStata.Common));
        List<Transform> road = built.Where(t => t.name.StartsWith("Lu")).ToList();
        Assert.Equal(new[] { "Lu01", "Lu02", "Lu003", "Lu04", "Lu00" }, road.Select(t => t.name));
        for (int i = 1; i < road.Count; i++)
        {
            string point = road[i].name.Length == 4 ? "ForwardPoint" : "RightPoint";
            Assert.Equal(road[i - 1].Find(point).position, road[i].position);
        }
        Assert.Equal(road[1].position, built.Single(t => t.name == "build_1").position);
        Assert.Equal(road[4].position, built.Single(t => t.name == "build_2").position);
        Assert.Equal(LevelStata.Common, LevelSystem.Instance.pLstata);
        Assert.Equal((0.6f, 0.8f, 1f), (RenderSettings.fogColor.r, RenderSettings.fogColor.g, RenderSettings.fogColor.b));
        Clear(built);
    }

    [Fact]
    public void EndlessBuildsTwoSegmentsWithATeleportAndNextLevelMovesTheOldOneToTheFront()
    {
        List<Transform> built = Built(() => LevelSystem.Instance.InitLevel("38", LevelStata.EndLess));
        Assert.Equal(LevelStata.EndLess, LevelSystem.Instance.pLstata);
        Assert.DoesNotContain(built, t => t.name == "Lu00" || t.name == "Lu000");
        Assert.Single(built, t => t.name == "FPoint");
        List<Transform> first = built.Where(t => t.name.StartsWith("Lu") && t.position != Vector3.zero).ToList();
        List<Transform> second = built.Where(t => t.name.StartsWith("2Lu")).ToList();
        Assert.NotEmpty(first);
        Assert.True(second.Min(Along) > first.Max(Along));

        List<Transform> next = Built(() => LevelSystem.Instance.NextLevel());
        List<Transform> front = GameFixture.Children(Pool.poolGetParent).Where(t => t.name.StartsWith("Lu") && t.position != Vector3.zero).ToList();
        Assert.NotEmpty(front);
        Assert.True(front.Min(Along) > second.Max(Along));
        Assert.All(first.Except(front), t => Assert.False(t.gameObject.activeSelf));
        Assert.All(second, t => Assert.True(t.gameObject.activeSelf));
        Clear(built.Concat(next).Concat(front).ToList());
    }

    static void StartPanel()
    {
        if (GameFixture.Main.gameObject.activeSelf)
        {
            GameFixture.Main.Hide();
        }
        Game.gameObject.SetActive(true);
        Engine.Frame();
    }

    static void Click(string path)
    {
        Assert.True(Engine.Click(Game.transform.Find(path).gameObject));
        Engine.Frame();
        Assert.False(Game.gameObject.activeSelf);
        Assert.True(GameFixture.Main.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(7, 8)]
    [InlineData(40, 40)]
    public void WinPanelGivesTwiceTheLevelInDiamondsAndTheNextLevel(int level, int next)
    {
        StartPanel();
        PlayerData.Instance.levelNum = level;
        decimal diamonds = PlayerData.Instance.GetDiamond();
        Game.ShowPanel("WinPanel", true);
        Assert.Equal((level.ToString(), "X " + 2 * level), (Text("WinPanel/LevelText"), Text("WinPanel/DiamondText")));
        Click("WinPanel/BtnAward");
        Assert.Equal(diamonds + 2 * level, PlayerData.Instance.GetDiamond());
        Assert.Equal(next, PlayerData.Instance.levelNum);
        PlayerData.Instance.levelNum = 1;
    }

    [Fact]
    public void ReviveCountdownRunsOutIntoTheLosePanel()
    {
        StartPanel();
        Game.ShowPanel("ResurgencePanel", true);
        Engine.Run(2);
        Assert.Equal("3", Text("ResurgencePanel/TimeText"));
        Assert.False(Game.transform.Find("LosePanel").gameObject.activeSelf);
        Engine.Run(3.2f);
        Assert.False(Game.resurgencePanel.activeSelf);
        Assert.True(Game.transform.Find("LosePanel").gameObject.activeSelf);
        Click("LosePanel/BtnReturn");
    }

    [Theory]
    [InlineData(3f, "新记录", 5f)]
    [InlineData(1000f, "记录", 1000f)]
    public void EndlessPanelTellsANewRecordAndKeepsIt(float record, string shown, float kept)
    {
        GameFixture.Main.Hide();
        LevelSystem.Instance.InitLevel("38", LevelStata.EndLess);
        PlayerData.Instance.DisRecord = record;
        Game.Show();
        Game.isGameStart = true;
        Engine.Run(10 / 60f); // 0.5 M a frame; the car waits for the count-down
        Game.isGameStart = false;
        Game.ShowPanel("EndLessPanel", true);
        Assert.Equal((shown, "5M"), (Text("EndLessPanel/RecordText"), Text("EndLessPanel/DistanceText")));
        Assert.Equal(kept, PlayerData.Instance.DisRecord);
        Click("EndLessPanel/BtnAward");
        PlayerData.Instance.DisRecord = 0;
    }
}
