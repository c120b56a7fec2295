// PlayerData's day change, RCUILogic's big-number form and its player-info notices.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RulesPlayer
{
    static RCUILogic Logic => RCUILogic.Instance;

    [Fact]
    public void ZeroUpdateDataIsTrueOnceOnANewDayAndTheDayIsSaved()
    {
        PlayerData pd = PlayerData.Instance;
        Assert.False(pd.ZeroUpdateData()); // the start took today's
        pd.Save();
        PlayerPrefs.SetString("Day", "2000-01-01");
        pd.Load();
        Assert.True(pd.ZeroUpdateData());
        Assert.False(pd.ZeroUpdateData());
        pd.Save();
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), PlayerPrefs.GetString("Day"));
    }

    [Theory]
    [InlineData("999.9", "999")]
    [InlineData("1000", "1k")]
    [InlineData("1050", "1.05k")]
    [InlineData("1050.5", "1.05k")] // coins have decimals once the income bonus (Gain 1.1..) pays
    [InlineData("2340000", "2.34m")]
    [InlineData("7000000000000000000000000000", "7ae")]
    public void ChangeBigNumToKMB(string value, string shown)
    {
        Assert.Equal(shown, Logic.ChangeBigNumToKMB(decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture)));
    }

    class Listener : IUpdateInfo
    {
        public List<PlayerData> Heard = new List<PlayerData>();
        public bool LeaveOnNotice;

        public void UpdatePlayerInfo(PlayerData pd)
        {
            Heard.Add(pd);
            if (LeaveOnNotice)
            {
                Logic.UnregisterNotify(this);
            }
        }
    }

    [Fact]
    public void SetPlayerDataSavesAndTellsOnlyTheRegistered()
    {
        Listener kept = new Listener(), gone = new Listener(), leaving = new Listener { LeaveOnNotice = true };
        Logic.RegisterNotify(kept);
        Logic.RegisterNotify(kept);
        Logic.RegisterNotify(gone);
        Logic.RegisterNotify(leaving);
        Logic.UnregisterNotify(gone);
        PlayerData.Instance.pExp = 17;

        Logic.SetPlayerData(PlayerData.Instance);
        Logic.SetPlayerData(PlayerData.Instance);

        Assert.Equal(17, PlayerPrefs.GetInt("pExp"));
        Assert.Equal(new[] { PlayerData.Instance, PlayerData.Instance }, kept.Heard);
        Assert.Empty(gone.Heard);
        Assert.Single(leaving.Heard); // unregistered while being told: hears nothing more
        Logic.UnregisterNotify(kept);
        PlayerData.Instance.pExp = 0;
    }
}
