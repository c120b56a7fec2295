// Shop rows (WDShopItem, WDPropItem), the wheel's odds, the offline profit's cap and threshold.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel with each other, and these tests all change
/// the shared PlayerData and UIManage singletons.
/// </summary>
[Collection("Engine")]
public class RulesShop
{
    /// <summary>
    /// Both properties look up the singleton again on every access, and Shop casts the panel it
    /// finds by name.
    /// </summary>
    static RCUILogic Logic => RCUILogic.Instance;
    static WDShopPanel Shop => (WDShopPanel)UIManage.Instance.GetPanel("WDShopPanel");

    /// <summary>
    /// Single throws unless exactly one of the named children is active, so every state check also
    /// asserts that the row shows exactly one state.
    /// </summary>
    static string Shown(Transform row, params string[] names) => names.Single(n => row.Find(n).gameObject.activeSelf);
    static string CarState(int id) => Shown(Shop.transform.Find("CarList/Car" + id), "ImgLock", "BtnCoin", "BtnDiamond", "BtnAd");
    static string PropState(string row) => Shown(Shop.transform.Find("PropList/" + row), "ImgLock", "BtnCoin", "ImgUnLock");

    /// <summary>
    /// Sets the saved discount and bonus levels and then refreshes both in the logic, so the shop
    /// and income checks that follow see the new levels; each test that calls it ends with
    /// Levels(0, 0).
    /// </summary>
    static void Levels(int discount, int buffer)
    {
        PlayerData.Instance.DisCountLvl = discount;
        PlayerData.Instance.BufferLvl = buffer;
        Logic.RefreshCurDisCountLvl();
        Logic.RefreshCurBufferLvl();
    }

    [Theory]
    [InlineData(5, 1, "BtnCoin")]      // up to 5: only the first car
    [InlineData(5, 2, "ImgLock")]
    [InlineData(10, 9, "ImgLock")]     // above top - 2
    [InlineData(10, 7, "BtnDiamond")]  // top - 3 .. top - 2
    [InlineData(10, 5, "BtnAd")]       // top - 5, top 8 or more
    [InlineData(7, 2, "BtnCoin")]      // top - 5, top under 8
    [InlineData(10, 6, "BtnCoin")]
    [InlineData(60, 49, "ImgLock")]    // a top level past the table counts as 50
    public void CarRowStateFollowsTheTopCarLevel(int top, int id, string state)
    {
        // CarMaxLevel is set before Show, and the old value is put back afterwards for the tests
        // that follow.
        int old = PlayerData.Instance.CarMaxLevel;
        PlayerData.Instance.CarMaxLevel = top;
        Shop.Show();
        Assert.Equal(state, CarState(id));
        Shop.Hide();
        PlayerData.Instance.CarMaxLevel = old;
    }

    [Fact]
    public void CarRowPriceShowsTheOwnedDiscount()
    {
        Transform row = Shop.transform.Find("CarList/Car1");
        // At discount level 0, Car1 costs 100 and the discount badge is hidden.
        Levels(0, 0);
        Shop.Show();
        Assert.Equal("100", row.Find("BtnCoin/TxtNum").GetComponent<Text>().text);
        Assert.False(row.Find("ImgDisCount").gameObject.activeSelf);
        // Show is called again so the row is drawn at level 1: 100 less 5% gives 95.
        Levels(1, 0);
        Shop.Show();
        Assert.Equal(("95", "5%"), (row.Find("BtnCoin/TxtNum").GetComponent<Text>().text, row.Find("ImgDisCount/TxtDisCount").GetComponent<Text>().text));
        Shop.Hide();
        Levels(0, 0);
    }

    [Fact]
    public void PropRowsAreOwnedBuyableOrLockedAndBuyingTakesThePrice()
    {
        // Discount level 1 makes DisCount1 owned, DisCount2 buyable and DisCount3 locked; bonus
        // level 0 makes Buffer1 buyable and Buffer2 locked.
        Levels(1, 0);
        Shop.Show();
        Assert.Equal(new[] { "ImgUnLock", "BtnCoin", "ImgLock" }, new[] { "DisCount1", "DisCount2", "DisCount3" }.Select(PropState));
        Assert.Equal(new[] { "BtnCoin", "ImgLock" }, new[] { "Buffer1", "Buffer2" }.Select(PropState));
        GameObject buy = Shop.transform.Find("PropList/DisCount2/BtnCoin").gameObject;
        Assert.Equal("100k", buy.transform.Find("TxtNum").GetComponent<Text>().text);

        // Empties the balance so that the first click cannot pay and the level stays at 1.
        PlayerData.Instance.ReductMoney(PlayerData.Instance.GetMoney());
        Engine.Click(buy);
        Assert.Equal(1, PlayerData.Instance.DisCountLvl);

        // 100500 less the 100k price leaves 500, so both the level rise and the exact price are
        // checked at once.
        PlayerData.Instance.AddMoney(100500);
        Engine.Click(buy);
        Assert.Equal((2, 500m), (PlayerData.Instance.DisCountLvl, PlayerData.Instance.GetMoney()));
        // Buying DisCount2 moves DisCount3 from locked to buyable.
        Assert.Equal(new[] { "ImgUnLock", "BtnCoin" }, new[] { "DisCount2", "DisCount3" }.Select(PropState));
        Shop.Hide();
        Levels(0, 0);
    }

    // btnBuyCar on the main panel checks and takes the price less the owned discount
    [Fact]
    public void BuyCarPaysThePriceLessTheOwnedDiscount()
    {
        if (!GameFixture.Main.gameObject.activeSelf)
        {
            GameFixture.Main.Show();
        }
        GameFixture.Main._scGame.SetLevelInfo("4|1:1|0|0|0");
        (PlayerData.Instance.CarMaxLevel, PlayerData.Instance.pListShopCar[0]) = (1, "1|0");
        // Discount level 1 takes 5% off: 100 becomes 95.
        Levels(1, 0);
        Engine.Frame();
        GameObject buy = GameFixture.Main.transform.Find("FunBtn/btnBuyCar").gameObject;
        // Adds the difference so the balance is exactly 95, and the first purchase must leave 0.
        PlayerData.Instance.AddMoney(95 - PlayerData.Instance.GetMoney());
        Assert.True(Engine.Click(buy));
        Assert.Equal((0m, "1|100"), (PlayerData.Instance.GetMoney(), PlayerData.Instance.pListShopCar[0]));
        // The second car costs 107, and 5% off gives 101.65; from 110 the balance drops to 8, so
        // 102 is taken.
        PlayerData.Instance.AddMoney(110);
        Assert.True(Engine.Click(buy));
        Assert.Equal((8m, 3), (PlayerData.Instance.GetMoney(), GameFixture.Main._scGame.GetLevelInfo().Split(':')[1].Count(c => c == '1'))); // 107 less 5 %
        Levels(0, 0);
    }

    [Fact]
    public void WheelOddsSumTo100OnePerPrizeAndTheInfoListsThem()
    {
        // The odds must sum to 100 and give one entry per eTurnAwardIndex value, each with a
        // matching description.
        Assert.Equal(100f, TurnTableData.fProbability.Sum());
        Assert.Equal(Enum.GetValues(typeof(eTurnAwardIndex)).Length, TurnTableData.fProbability.Length);
        Assert.Equal(TurnTableData.fProbability.Length, TurnTableData.desProbability.Length);
        Assert.Contains("30钻石", TurnTableData.desProbability[(int)eTurnAwardIndex.Diamond30]);
        Assert.Contains("5倍", TurnTableData.desProbability[(int)eTurnAwardIndex.ProfitAcc5Times]);

        UIBase wheel = UIManage.Instance.GetPanel("TurnTablePanel");
        wheel.Show();
        Engine.Click(wheel.transform.Find("FunBtn/btnInfo").gameObject);
        // The frame after the click lets the info list fill in before its rows are read.
        Engine.Frame();
        Transform list = wheel.transform.Find("Info/Bg/ItemList");
        var rows = GameFixture.Children(list).Where(r => r.gameObject.activeSelf)
            .Select(r => (r.Find("txtDes").GetComponent<Text>().text, r.Find("texPercent").GetComponent<Text>().text));
        // Active rows must match in order each description and its odds followed by "%".
        Assert.Equal(TurnTableData.desProbability.Zip(TurnTableData.fProbability, (d, p) => (d, p + "%")), rows);
        wheel.Hide();
    }

    // the wheel's 4 h and 24 h prizes: 4800 and 28800 times the coins per 3 s, past what an int holds
    [Theory]
    [InlineData(EGlobalPropID.FourCoinIncome, 4800)]
    [InlineData(EGlobalPropID.DayCoinIncome, 28800)]
    public void WheelCoinPrizesPayHoursOfTheIncome(EGlobalPropID prize, int times)
    {
        PlayerData.Instance.allCoin = 500000;
        Logic.showTip(3, (int)prize + ":1", null);
        // The frame lets the tip panel open before its claim button is clicked.
        Engine.Frame();
        decimal before = PlayerData.Instance.GetMoney();
        Engine.Click(UIManage.Instance.GetPanel("TipPanel").transform.Find("BtnList/Liqu").gameObject);
        Assert.Equal(before + times * 500000m, PlayerData.Instance.GetMoney());
    }

    // at an x2 boost's end the income multiplier is again the one the shop sets for the owned bonus (0: none)
    [Theory]
    [InlineData(1, 1.1f)]
    [InlineData(0, 0f)]
    public void BoostEndGivesBackTheIncomeOfTheOwnedBonus(int buffer, float gain)
    {
        Levels(0, buffer);
        (PlayerData.Instance.istwoIncome, PlayerData.Instance.incomeTimer) = (true, 179.9f);
        Engine.Frame();
        // During the boost, Gain is 2 plus the bonus value.
        Assert.Equal(2 + Logic.GetBufferVal(), PlayerData.Instance.Gain);
        Engine.Run(0.2f);
        Assert.False(PlayerData.Instance.istwoIncome);
        Assert.Equal(gain, PlayerData.Instance.Gain);
        Levels(0, 0);
        // Gain is cleared because it is saved player state that other tests read.
        PlayerData.Instance.Gain = 0;
    }

    [Theory]
    [InlineData(9, 2, false)]    // under 10 min
    [InlineData(11, 2, true)]
    [InlineData(11, 1, false)]   // top car level 1
    public void OfflinePanelOnlyAfterTenMinutesWithATopCarAboveOne(int minutes, int top, bool shows)
    {
        int old = PlayerData.Instance.CarMaxLevel;
        PlayerData.Instance.CarMaxLevel = top;
        // Sets the last offline time that many minutes in the past.
        PlayerData.Instance.pOffLineTime = DateTime.Now.AddMinutes(-minutes).ToString();
        Assert.Equal(shows, ((OfflineProfitPanel)UIManage.Instance.GetPanel("OfflineProfitPanel")).NeedShow());
        PlayerData.Instance.CarMaxLevel = old;
    }

    [Theory]
    [InlineData(20, "btnDoubleGet", 72000)] // capped at 10 h: 3 coins / 3 s x 36000 s x 2
    [InlineData(5, "btnGet", 18000)]
    public void OfflineProfitIsCappedAtTenHours(int hours, string button, int paid)
    {
        OfflineProfitPanel panel = (OfflineProfitPanel)UIManage.Instance.GetPanel("OfflineProfitPanel");
        // At 3 coins per 3 s, 5 hours pay 18000 s × 1 = 18000 coins, and 20 hours are cut to 36000
        // s.
        PlayerData.Instance.pOffLineTime = DateTime.Now.AddHours(-hours).ToString();
        PlayerData.Instance.allCoin = 3;
        panel.Show();
        decimal before = PlayerData.Instance.GetMoney();
        Engine.Click(panel.transform.Find("Bg/" + button).gameObject);
        // The range leaves up to 5 coins for the seconds that pass between setting the time and
        // clicking.
        Assert.InRange(PlayerData.Instance.GetMoney() - before, paid, paid + 5);
        // Claiming closes the panel.
        Assert.False(panel.gameObject.activeSelf);
    }
}
