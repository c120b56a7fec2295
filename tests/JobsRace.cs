// Job tests: races through the player; the taps come from the race line's "road ahead".
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

public class JobsCommonRace
{
    // countdown, progress in %, a race won with taps; BtnAward collects, BtnAD doubles through the ad
    [Fact]
    public void WinsWithTapsAndCollectsOnceThenTwice()
    {
        using Session s = new Session(save: Session.SaveWith());
        s.Do("wait 2");
        s.Do("click MainPanel/btnGame");
        Assert.False(s.Shows("MainPanel/"));
        Assert.Equal("3", s.Text("GamePanel/ReadyText"));
        s.Do("wait 0.75");
        Assert.Equal("2", s.Text("GamePanel/ReadyText"));
        s.Do("wait 2");
        Assert.Matches(@"^[1-9]\d*%$", s.Text("GamePanel/ProgressText"));
        s.Race(true, () => s.Shows("GamePanel/WinPanel/"));
        Assert.Equal("100%", s.Text("GamePanel/ProgressText"));
        Assert.Equal("1", s.Text("WinPanel/LevelText"));
        Assert.Equal("X 2", s.Text("WinPanel/DiamondText"));
        s.Do("click GamePanel/WinPanel/BtnAward");
        Assert.False(s.Shows("race: "));
        Assert.Equal("关卡2", s.Text("MainPanel/LevelNum/Text"));
        Assert.Equal("2", s.Text("Top/Diamond/txtDiamond"));

        s.Do("click MainPanel/btnGame");
        s.Do("wait 2.2");
        s.Race(true, () => s.Shows("GamePanel/WinPanel/"));
        Assert.Equal("X 4", s.Text("WinPanel/DiamondText"));
        s.Do("click GamePanel/WinPanel/BtnAD");
        s.Do("wait 0.1");
        Assert.Equal("关卡3", s.Text("MainPanel/LevelNum/Text"));
        Assert.Equal("10", s.Text("Top/Diamond/txtDiamond"));
    }

    // no tap at the turn: the revive panel counts down, BtnFuHuo revives; run out: lose panel, BtnReturn
    [Fact]
    public void CrashesRevivesAndLoses()
    {
        using Session s = new Session(save: Session.SaveWith());
        s.Do("wait 2");
        s.Do("click MainPanel/btnGame");
        s.Do("wait 2.2");
        s.Race(false, () => s.Shows("ResurgencePanel/"));
        Assert.Equal("5", s.Text("ResurgencePanel/TimeText"));
        Assert.Contains("road ahead 0.0", s.Text("race"));
        s.Do("wait 2");
        Assert.Equal("3", s.Text("ResurgencePanel/TimeText"));
        s.Do("click GamePanel/ResurgencePanel/BtnFuHuo");
        s.Do("wait 0.1");
        Assert.False(s.Shows("ResurgencePanel/"));
        Assert.Equal("3", s.Text("GamePanel/ReadyText"));
        Assert.DoesNotContain("road ahead 0.0", s.Text("race"));
        s.Do("wait 2.2");
        string before = s.Text("race");
        s.Do("wait 0.3");
        Assert.NotEqual(before, s.Text("race"));

        s.Race(false, () => s.Shows("ResurgencePanel/"));
        s.Do("wait 5.5");
        Assert.False(s.Shows("ResurgencePanel/"));
        Assert.Equal("返回", s.Text("LosePanel/BtnReturn/Text"));
        s.Do("click GamePanel/LosePanel/BtnReturn");
        Assert.False(s.Shows("race: "));
        Assert.Equal("关卡1", s.Text("MainPanel/LevelNum/Text"));
    }
}

public class JobsEndless
{
    static string Fog(Session s) { return Regex.Match(s.Text("race") ?? "", "fog (.*)$").Groups[1].Value; }

    // from level 38, distance in M, a teleport point grows the road (the fog changes), record or not
    [Fact]
    public void RunsTheEndlessRoadAndKeepsTheRecord()
    {
        using Session s = new Session(save: Session.SaveWith(("levelNum", 38), ("DisRecord", 1000), ("CarMaxLevel", 3),
            ("CarStr", "4|3:3|0|0|0")));
        s.Do("wait 2");
        Assert.Equal("距离赛", s.Text("MainPanel/LevelNum/Text"));
        s.Do("click MainPanel/btnGame");
        s.Do("wait 3");
        Assert.Matches(@"^[1-9]\d*M$", s.Text("GamePanel/ProgressText"));
        string fog = Fog(s);
        s.Race(true, () => Fog(s) != fog);
        Assert.NotEqual(fog, Fog(s));
        Assert.EndsWith("KM", s.Text("GamePanel/ProgressText"));

        s.Race(false, () => s.Shows("EndLessPanel/"));
        Assert.Equal("新记录", s.Text("EndLessPanel/RecordText"));
        Assert.EndsWith("KM", s.Text("EndLessPanel/DistanceText"));
        Assert.Equal("2", s.Text("EndLessPanel/DiamondText"));
        s.Do("click GamePanel/EndLessPanel/BtnAward");
        Assert.Equal("2", s.Text("Top/Diamond/txtDiamond"));

        s.Do("click MainPanel/btnGame");
        s.Do("wait 2.2");
        s.Race(false, () => s.Shows("EndLessPanel/"));
        Assert.Equal("记录", s.Text("EndLessPanel/RecordText"));
        Assert.Matches(@"^\d+M$", s.Text("EndLessPanel/DistanceText"));
        s.Do("click GamePanel/EndLessPanel/BtnAD");
        s.Do("wait 0.1");
        Assert.Equal("距离赛", s.Text("MainPanel/LevelNum/Text"));
    }
}

public class JobsTutorial
{
    // a new player: step 1 starts a race, step 2's button runs it, step 3 buys the first car, step 4 ends it
    [Fact]
    public void GuidesANewPlayerThroughFourSteps()
    {
        using Session s = new Session();
        s.Do("wait 3");
        s.Do("click GuidePanel/Mainpanel/Start");
        Assert.False(s.Shows("MainPanel/"));
        Assert.True(s.Shows("race: "));
        s.Do("wait 3.1");
        s.Do("click GuidePanel/GamePanel/btnStart");
        Assert.False(s.Shows("GuidePanel/"));
        Assert.Equal("3", s.Text("GamePanel/ReadyText"));
        s.Do("wait 2.2");
        s.Race(true, () => s.Shows("GamePanel/WinPanel/"));
        s.Do("click GamePanel/WinPanel/BtnAward");
        Assert.Equal("买车", s.Text("GuidePanel/BuyCar/btnBuyCar/Text"));
        s.Do("click GuidePanel/BuyCar/btnBuyCar");
        Assert.Equal(new List<int> { 1, 1 }, s.Cars());
        Assert.Equal("换车", s.Text("GuidePanel/Car/Btn/Text"));
        s.Do("click GuidePanel/Car/Btn");
        Assert.False(s.Shows("GuidePanel/"));
        s.Close();
        Assert.Equal("1", s.Save()["IsGuid"]);
    }
}
