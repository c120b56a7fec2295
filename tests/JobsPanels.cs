// Job tests (the ad callbacks run wherever an ad is watched): shop, turntable, offline profit.
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

public class JobsShop
{
    // rows by the top car level (8); coins, diamonds, too few, the ad row; discount and bonus levels
    [Fact]
    public void BuysCarsAndLevelsInTheShop()
    {
        using Session s = new Session(save: Session.SaveWith(("Coin", 16200), ("Diamond", 30), ("CarMaxLevel", 8),
            ("CarStr", "6|8:3|0|0|0|0|0")));
        s.Do("wait 2");
        s.Do("click MainPanel/FunBtn/btnShop");
        // Prices for a top car level of 8: Car1 costs 100 coins, Car3 goes by an ad, Car5 costs 25
        // diamonds and Car7 is still locked.
        Assert.Equal("100", s.Text("Car1/BtnCoin/TxtNum"));
        Assert.Equal("广告", s.Text("Car3/BtnAd/Text"));
        Assert.Equal("25", s.Text("Car5/BtnDiamond/TxtNum"));
        Assert.Equal("未解锁", s.Text("Car7/ImgLock/Text"));
        Assert.Equal("5k", s.Text("DisCount1/BtnCoin/TxtNum"));
        Assert.Equal("未解锁", s.Text("DisCount2/ImgLock/Text"));
        Assert.Equal("10k", s.Text("Buffer1/BtnCoin/TxtNum"));

        s.Do("click WDShopPanel/CarList/Car1/BtnCoin");
        // 16200 − 100 + 19 (one tick of the level-3 car) = 16119; the bought car lands in slot 2,
        // and the next Car1 price is 107.
        Assert.Equal("16119", s.Save()["Coin"]);
        Assert.Equal("6|8:3|0|1|0|0|0", s.Save()["CarStr"]);
        Assert.Equal("107", s.Text("Car1/BtnCoin/TxtNum"));
        s.Do("click WDShopPanel/CarList/Car5/BtnDiamond");
        // 30 − 25 = 5 diamonds buy the level-5 car; Car6 then costs more than 5, so the diamonds
        // and the board stay as they are.
        Assert.Equal("5", s.Text("Top/Diamond/txtDiamond"));
        s.Do("click WDShopPanel/CarList/Car6/BtnDiamond");
        Assert.Equal("5", s.Text("Top/Diamond/txtDiamond"));
        Assert.Equal("6|8:3|0|1|0|0|5", s.Save()["CarStr"]);
        s.Do("click WDShopPanel/CarList/Car3/BtnAd");
        // The ad car appears only after the ad callback, which is why the short wait comes first.
        s.Do("wait 0.1");
        Assert.Equal("6|8:3|0|1|3|0|5", s.Save()["CarStr"]);

        s.Do("click WDShopPanel/PropList/DisCount1/BtnCoin");
        // 16119 − 5000 = 11119; the first discount takes 5% off, so Car1's 107 shows as 102, and
        // the next discount level costs 100k.
        Assert.Equal("11119", s.Save()["Coin"]);
        Assert.Equal("已拥有", s.Text("DisCount1/ImgUnLock/Text"));
        Assert.Equal("100k", s.Text("DisCount2/BtnCoin/TxtNum"));
        Assert.Equal("5%", s.Text("Car1/ImgDisCount/TxtDisCount"));
        Assert.Equal("102", s.Text("Car1/BtnCoin/TxtNum"));
        Assert.Equal("127", s.Text("Top/Coin/txtCoinAddSpeed"));
        s.Do("click WDShopPanel/PropList/Buffer1/BtnCoin");
        // 11119 − 10000 = 1119, and the bonus raises the coin speed from 127 to 139.
        Assert.Equal("1119", s.Save()["Coin"]);
        Assert.Equal("已拥有", s.Text("Buffer1/ImgUnLock/Text"));
        Assert.Equal("139", s.Text("Top/Coin/txtCoinAddSpeed"));
        s.Do("click WDShopPanel/CarList/Car4/BtnCoin");
        // Car4 takes 1119 − 107 = 1012 coins.
        Assert.Equal("107", s.Save()["Coin"]);
        Assert.Equal("6|8:3|4|1|3|0|5", s.Save()["CarStr"]);
        // With 107 coins left, neither a second Car4 nor DisCount2 at 100k can be bought, so the
        // coins, the board and DisCountLvl all stay.
        s.Do("click WDShopPanel/CarList/Car4/BtnCoin");
        s.Do("click WDShopPanel/PropList/DisCount2/BtnCoin");
        Assert.Equal("107", s.Text("Top/Coin/txtCoin"));
        Assert.Equal("6|8:3|4|1|3|0|5", s.Save()["CarStr"]);
        Assert.Equal("1", s.Save()["DisCountLvl"]);

        s.Do("click WDShopPanel/BtnClose");
        Assert.False(s.Shows("WDShopPanel/"));
    }
}

public class JobsTurnTable
{
    // a new day gives the free spins back; free spins through the ad until none are left; btnBuy spends
    // the diamonds (too few: no spin); each prize tip pays; btnInfo shows the odds; btnClose
    [Fact]
    public void SpinsForFreeAndForDiamonds()
    {
        using Session s = new Session(save: Session.SaveWith(("Diamond", 25), ("freeTurnTableTimes", 0), ("CarMaxLevel", 3),
            ("CarStr", "4|3:3|0|0|0"), ("Day", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"))));
        s.Do("wait 2");
        s.Do("click MainPanel/FunBtn/btnTurnTable");
        // The saved Day is yesterday, so the free spins come back to 3 even though the save held
        // 0.
        Assert.Equal("免费次数：3/3", s.Text("TurnTablePanel/txtFree"));
        s.Do("click TurnTablePanel/FunBtn/btnBuy");
        // A bought spin costs 20 diamonds: 25 − 20 = 5.
        Assert.Equal("5", s.Text("Top/Diamond/txtDiamond"));
        Collect(s);
        // Each free spin goes through the ad and counts down 2, 1, 0; the fourth click, with none
        // left, gives no prize tip.
        for (int left = 2; left >= 0; left--)
        {
            s.Do("click TurnTablePanel/FunBtn/btnFree");
            Assert.Equal("免费次数：" + left + "/3", s.Text("TurnTablePanel/txtFree"));
            Collect(s);
        }
        s.Do("click TurnTablePanel/FunBtn/btnFree");
        s.Do("wait 8.5");
        Assert.False(s.Shows("TipPanel/"));

        // Bought spins go on while 20 diamonds remain, at most six times, since prizes can give
        // diamonds back.
        for (int i = 0; i < 6 && Diamonds(s) >= 20; i++)
        {
            s.Do("click TurnTablePanel/FunBtn/btnBuy");
            Collect(s);
        }
        int diamonds = Diamonds(s);
        // Under 20 diamonds the buy button gives no spin and takes nothing.
        s.Do("click TurnTablePanel/FunBtn/btnBuy");
        s.Do("wait 8.5");
        Assert.False(s.Shows("TipPanel/"));
        Assert.Equal(diamonds, Diamonds(s));

        s.Do("click TurnTablePanel/FunBtn/btnInfo");
        // In the odds list the first prize, 10 diamonds, has 30% and the sixth has 5%.
        Assert.Equal("10钻石", s.Text("Info/Bg/ItemList/Item(Clone)[0]/txtDes"));
        Assert.Equal("30%", s.Text("Info/Bg/ItemList/Item(Clone)[0]/texPercent"));
        Assert.Equal("5%", s.Text("Info/Bg/ItemList/Item(Clone)[5]/texPercent"));
        s.Do("click TurnTablePanel/FunBtn/btnClose");
        Assert.False(s.Shows("TurnTablePanel/"));
    }

    static int Diamonds(Session s) { return int.Parse(s.Text("Top/Diamond/txtDiamond")); }

    // the wheel turns 5 s at full speed, then slows onto a prize: its tip; Liqu pays it (diamonds or coins change;
    // a boost prize sets its boost, which shows nothing new while that boost already runs)
    static void Collect(Session s)
    {
        // 8.5 s covers the 5 s at full speed and the slowing down.
        s.Do("wait 8.5");
        Assert.Equal("恭喜获得", s.Text("TipPanel/LuckyTurnTable/Title"));
        // Diamonds, coins and the coin addition are read before and after taking the prize; a
        // boost prize may leave all three alike, so it is checked in the save instead.
        string before = s.Text("txtDiamond") + " " + s.Text("txtCoin") + " " + s.Text("txtCoinAddition");
        s.Do("click TipPanel/BtnList/Liqu");
        Assert.False(s.Shows("TipPanel/"));
        string after = s.Text("txtDiamond") + " " + s.Text("txtCoin") + " " + s.Text("txtCoinAddition");
        // Focus off writes the save, whose GetStr names the prize taken.
        s.Do("focus off");
        Dictionary<string, string> save = s.Save();
        s.Do("focus on");
        string boost = save["GetStr"] == "20007:1" ? "isFiveIncome" : save["GetStr"] == "20008:1" ? "istwoIncome" : null;
        if (boost != null)
        {
            Assert.Equal("1", save[boost]);
        }
        else
        {
            Assert.NotEqual(before, after);
        }
    }
}

public class JobsOffline
{
    static Session Away(TimeSpan away)
    {
        // The time away is written in the invariant culture, and allCoin is set to 19, the tick of
        // the one level-3 car.
        return new Session(save: Session.SaveWith(("CarMaxLevel", 3), ("CarStr", "4|3:3|0|0|0"), ("allCoin", 19),
            ("pOffLineTime", (DateTime.Now - away).ToString(CultureInfo.InvariantCulture))));
    }

    // 11 h away pays 10 h (19 coins per 3 s x 12000) twice; after a quit just now: no panel
    [Fact]
    public void PaysTenHoursAtMostTwiceAndNothingUnderTenMinutes()
    {
        using Session s = Away(TimeSpan.FromHours(11));
        s.Do("wait 2");
        // Eleven hours are capped at ten: 36000 s / 3 s = 12000 ticks, × 19 = 228000 coins.
        Assert.Equal("228k", s.Text("OfflineProfitPanel/Bg/txtGetGold"));
        s.Do("click OfflineProfitPanel/Bg/btnDoubleGet");
        Assert.False(s.Shows("OfflineProfitPanel/"));
        // Doubled, that is 456k; the few extra coins come from ticks during the session.
        Assert.Equal("456.03k", s.Text("Top/Coin/txtCoin"));
        s.Close();

        using Session again = new Session(s.SaveDir);
        again.Do("wait 2");
        // The second session starts moments after Close, too soon for a panel.
        Assert.False(again.Shows("OfflineProfitPanel/"));
    }

    // 30 min away: the coins of those 30 min, once
    [Fact]
    public void PaysTheTimeAwayOnce()
    {
        using Session s = Away(TimeSpan.FromMinutes(30));
        s.Do("wait 2");
        // 30 min is 600 ticks × 19 = 11400 coins, or 11.4k; the pattern allows for the seconds the
        // run itself adds.
        Assert.Matches(@"^11\.\d+k$", s.Text("OfflineProfitPanel/Bg/txtGetGold"));
        s.Do("click OfflineProfitPanel/Bg/btnGet");
        Assert.False(s.Shows("OfflineProfitPanel/"));
        Assert.Matches(@"^11\.\d+k$", s.Text("Top/Coin/txtCoin"));
    }
}
