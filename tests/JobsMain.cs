// Job tests: the main panel through the player, as a person types it.
using System.Collections.Generic;
using Xunit;

public class JobsStart
{
    // loading, the main panel of a new player; bad input is answered and the game goes on
    [Fact]
    public void LoadsToTheMainPanelAndAnswersBadCommands()
    {
        using Session s = new Session();
        s.Do("wait 1");
        // The pattern allows 1% to 99%, so one second in, loading has started but not finished.
        Assert.Matches(@"^[1-9]\d?%$", s.Text("LoadingPanel/txtLoading"));
        s.Do("wait 2");
        // Text gives null once the loading text is gone, which it is by three seconds; the asserts
        // after this see the main panel of a new player.
        Assert.Null(s.Text("LoadingPanel/txtLoading"));
        Assert.Equal("1", s.Text("Top/Level/levelBg/txtLevel"));
        Assert.Equal("关卡1", s.Text("MainPanel/LevelNum/Text"));
        Assert.Equal("100", s.Text("btnBuyCar/imgCostProp/txtCost"));
        // A new save starts with one level-1 car and a first price of 100 coins.
        Assert.Equal(new List<int> { 1 }, s.Cars());
        Assert.True(s.Shows("GuidePanel/Mainpanel/Start"));

        // The clock is read before the bad commands so the next wait can show that the game still
        // runs after them and one more second passes.
        float t = s.Time;
        // Each bad command is answered in the first line Do returns, and none of them stops the
        // session.
        Assert.StartsWith("unknown command: jump", s.Do("jump")[0]);
        Assert.StartsWith("no object at MainPanel/Nothing", s.Do("click MainPanel/Nothing")[0]);
        Assert.StartsWith("empty command", s.Do("")[0]);
        s.Do("wait 1");
        Assert.True(s.Time > t + 0.9);
        Assert.Equal("关卡1", s.Text("MainPanel/LevelNum/Text"));
        s.Close();
        // The CarStr read after Close holds four slots and top car level 1 before the colon, then
        // the level in each slot, with 0 for an empty one.
        Assert.Equal("4|1:1|0|0|0", s.Save()["CarStr"]);
    }
}

public class JobsMainPanel
{
    // the read-outs, coins every 3 s in k form, the music switch and its save
    [Fact]
    public void ShowsReadOutsGrowsCoinsAndSwitchesMusic()
    {
        using Session s = new Session(save: Session.SaveWith(("Coin", 972), ("Diamond", 7), ("pLevel", 3), ("levelNum", 5),
            ("CarMaxLevel", 3), ("CarStr", "4|3:3|2|0|0")));
        s.Do("wait 2");
        Assert.Equal("3", s.Text("Top/Level/levelBg/txtLevel"));
        Assert.Equal("7", s.Text("Top/Diamond/txtDiamond"));
        // Coins tick every 3 s by a sum over the cars, with level 1 giving 4, level 2 giving 9 and
        // level 3 giving 19, as the sums in these tests show; here 19 + 9 = 28, and 972 + 28 =
        // 1000 shows as 1k after the first tick.
        Assert.Equal("1k", s.Text("Top/Coin/txtCoin"));
        Assert.Equal("28", s.Text("Top/Coin/txtCoinAddSpeed"));
        Assert.Equal("100%", s.Text("Top/txtCoinAddition"));
        Assert.Equal("关卡5", s.Text("MainPanel/LevelNum/Text"));
        Assert.Equal("100", s.Text("btnBuyCar/imgCostProp/txtCost"));
        s.Do("wait 2.5");
        Assert.Equal("1k", s.Text("Top/Coin/txtCoin"));
        s.Do("wait 1");
        // The next tick makes 1028, shown as 1.02k, so the k form keeps two decimals and drops
        // trailing zeros.
        Assert.Equal("1.02k", s.Text("Top/Coin/txtCoin"));

        Assert.True(s.Shows("playing: backgound"));
        // The first click turns the music off and stops the background track.
        s.Do("click MainPanel/FunBtn/btnSetting");
        Assert.Equal("音乐关", s.Text("btnSetting/imgOff"));
        Assert.False(s.Shows("playing: backgound"));
        // The save is written only when focus is lost (the coin test in JobsQuitAndSave shows it
        // unchanged until then), so each check of pMusic sits between focus off and focus on.
        s.Do("focus off");
        Assert.Equal("0", s.Save()["pMusic"]);
        s.Do("focus on");
        s.Do("click MainPanel/FunBtn/btnSetting");
        s.Do("focus off");
        Assert.Equal("1", s.Save()["pMusic"]);
        s.Do("focus on");
        Assert.Equal("音乐开", s.Text("btnSetting/imgOn"));
    }

    // buying cars, the price rising 7 %, a full board, too few coins
    [Fact]
    public void BuysCarsUntilTheBoardIsFullOrTheCoinsRunOut()
    {
        using Session s = new Session(save: Session.SaveWith(("Coin", 330), ("CarStr", "4|1:1|1|0|0")));
        s.Do("wait 2");
        // Two level-1 cars give 4 + 4 = 8 coins a tick, so 330 + 8 = 338.
        Assert.Equal("338", s.Text("Top/Coin/txtCoin"));
        s.Do("click MainPanel/FunBtn/btnBuyCar");
        Assert.Equal(new List<int> { 1, 1, 1 }, s.Cars());
        // 338 − 100 = 238, and the price becomes 100 × 1.07 = 107.
        Assert.Equal("238", s.Text("Top/Coin/txtCoin"));
        Assert.Equal("107", s.Text("btnBuyCar/imgCostProp/txtCost"));
        s.Do("click MainPanel/FunBtn/btnBuyCar");
        // 238 − 107 = 131 is read from the save right after the click, so a purchase writes the
        // save without a focus change.
        Assert.Equal("131", s.Save()["Coin"]);
        // 107 × 1.07 = 114.49, shown as 114.
        Assert.Equal("114", s.Text("btnBuyCar/imgCostProp/txtCost"));

        s.Do("click MainPanel/FunBtn/btnBuyCar");
        // Four cars fill the four slots, so the purchase is refused with a tip and no coins are
        // taken; the tip is gone 1.1 s later.
        Assert.Equal("没有多余的车位", s.Text("MainPanel/Tip/Text"));
        Assert.Equal(4, s.Cars().Count);
        Assert.Equal("131", s.Text("Top/Coin/txtCoin"));
        s.Do("wait 1.1");
        Assert.Null(s.Text("MainPanel/Tip/Text"));

        s.Do("drag " + Session.Board + "BgNode/BgItem(Clone)[0] " + Session.Board + "RecycleNode");
        s.Do("click MainPanel/FunBtn/btnBuyCar");
        // 131 − 114 = 17, so the recycled car paid nothing, and the price rises to 122.
        Assert.Equal("17", s.Text("Top/Coin/txtCoin"));
        Assert.Equal("122", s.Text("btnBuyCar/imgCostProp/txtCost"));
        s.Do("drag " + Session.Board + "BgNode/BgItem(Clone)[1] " + Session.Board + "RecycleNode");
        s.Do("click MainPanel/FunBtn/btnBuyCar");
        // 17 is under the price of 122, so this refusal is for coins, and the freed slot stays
        // empty.
        Assert.Equal("金币不足", s.Text("MainPanel/Tip/Text"));
        Assert.Equal(3, s.Cars().Count);
        Assert.Equal("17", s.Text("Top/Coin/txtCoin"));
    }
}

public class JobsBoard
{
    /// <summary>
    /// Board slots are addressed by their index among the BgItem(Clone) children.
    /// </summary>
    static string Slot(int i) { return Session.Board + "BgNode/BgItem(Clone)[" + i + "]"; }

    // merge, move, swap and recycle by drag; the gift box and the ad box (top car level 8)
    [Fact]
    public void MergesMovesSwapsRecyclesAndDropsBoxes()
    {
        using Session s = new Session(save: Session.SaveWith(("CarMaxLevel", 8), ("CarStr", "4|8:1|1|3|0")));
        s.Do("wait 2");
        // Two level-1 cars merge into one level-2 car in the target slot once the 0.6 s wait has
        // passed, and the merge gives 4 experience points.
        s.Do("drag " + Slot(0) + " " + Slot(1));
        s.Do("wait 0.6");
        Assert.Equal(new List<int> { 2, 3 }, s.Cars());
        Assert.Equal("4|8:0|2|3|0", s.Save()["CarStr"]);
        Assert.Equal("4", s.Save()["pExp"]);
        // Dragging onto an empty slot moves the car; dragging onto a car of another level swaps
        // the two, as the next CarStr shows.
        s.Do("drag " + Slot(1) + " " + Slot(0));
        Assert.Equal("4|8:2|0|3|0", s.Save()["CarStr"]);
        s.Do("drag " + Slot(0) + " " + Slot(2));
        Assert.Equal("4|8:3|0|2|0", s.Save()["CarStr"]);
        // The recycle node removes a car and frees its slot.
        s.Do("drag " + Slot(2) + " " + Session.Board + "RecycleNode");
        Assert.Equal("4|8:3|0|0|0", s.Save()["CarStr"]);
        Assert.Equal(new List<int> { 3 }, s.Cars());

        // the gift box after 20 s: tapped, a car of the unlock level (4 for a top car of 8)
        Assert.True(s.WaitFor(() => s.Card("Card99") != null, 1, 25));
        // The gift box comes no earlier than 20 s of game time.
        Assert.True(s.Time >= 20);
        ClearGifts(s);

        // the ad box after 60 s, left alone: gone after 6 s
        s.Do("wait 30");
        Assert.True(s.WaitFor(() => s.Card("Card98") != null, 1, 15));
        Assert.True(s.Time >= 60);
        // The ad box is still there 4.5 s after it was found and is gone 2 s later, within the 6 s
        // it stays.
        s.Do("wait 4.5");
        Assert.NotNull(s.Card("Card98"));
        s.Do("wait 2");
        Assert.Null(s.Card("Card98"));

        // the next one, tapped: the ad plays and a car two levels under the top takes its slot
        s.Do("wait 5");
        // Gift boxes that came during the waits are cleared so that their cars do not fill the
        // slots.
        ClearGifts(s);
        s.Do("wait 45");
        Assert.True(s.WaitFor(() => s.Card("Card98") != null, 1, 15));
        s.Do("click " + s.Card("Card98"));
        s.Do("wait 0.1");
        Assert.Null(s.Card("Card98"));
        // Top level 8 minus two gives the level-6 car.
        Assert.Contains(6, s.Cars());
    }

    // taps each gift box: it turns into a car of level 4, which goes to the bin to keep the slots free
    static void ClearGifts(Session s)
    {
        // Loops until no Card99 is left, since more than one gift may come during a long wait.
        for (string gift; (gift = s.Card("Card99")) != null; )
        {
            s.Do("click " + gift);
            // Each tapped gift becomes a level-4 car beside the level-3 car kept on the board.
            Assert.Equal(new List<int> { 3, 4 }, s.Cars());
            s.Do("drag " + s.Card("Card04") + " " + Session.Board + "RecycleNode");
            Assert.Equal(new List<int> { 3 }, s.Cars());
        }
    }

    // the level-up tip (Liqu pays, "20006" adds a slot) and the unlock tip (ADLiQu pays twice)
    [Fact]
    public void RewardTipsPayOnceOrTwice()
    {
        using Session s = new Session(save: Session.SaveWith(("CarMaxLevel", 3), ("CarStr", "4|3:3|3|1|1"), ("pLevel", 4), ("pExp", 38)));
        s.Do("wait 2");
        // Merging the level-1 cars in slots 2 and 3 adds enough experience to take level 4, at 38
        // points, to level 5.
        s.Do("drag " + Slot(2) + " " + Slot(3));
        Assert.Equal("5", s.Text("Top/Level/levelBg/txtLevel"));
        Assert.Equal("等级提升", s.Text("TipPanel/LevelUpGrade/Title"));
        Assert.Equal("25", s.Text("LevelUpGrade/PropList/Item0/Text"));
        Assert.Equal("1", s.Text("LevelUpGrade/PropList/Item1/Text"));
        // A fifth BgItem has no Slot text before the reward is taken, so the extra slot comes only
        // with Liqu.
        Assert.Null(s.Text("BgItem(Clone)[4]/Slot"));
        s.Do("click TipPanel/BtnList/Liqu");
        Assert.False(s.Shows("TipPanel/"));
        Assert.Equal("25", s.Text("Top/Diamond/txtDiamond"));
        Assert.NotNull(s.Text("BgItem(Clone)[4]/Slot"));

        s.Do("drag " + Slot(0) + " " + Slot(1));
        Assert.Equal("解锁新车", s.Text("TipPanel/UnLockCar/Title"));
        Assert.Equal("8", s.Text("TipPanel/UnLockCar/Prop/Text"));
        s.Do("click TipPanel/BtnList/ADLiQu");
        s.Do("wait 0.1");
        Assert.False(s.Shows("TipPanel/"));
        // The unlock tip showed 8 diamonds and ADLiQu pays them twice: 25 + 2 × 8 = 41.
        Assert.Equal("41", s.Text("Top/Diamond/txtDiamond"));
        // There are five slots now, and top level 4 comes from merging the two level-3 cars in
        // slots 0 and 1 into slot 1.
        Assert.Equal("5|4:0|4|0|2|0", s.Save()["CarStr"]);
    }
}

public class JobsQuitAndSave
{
    // focus off saves; Escape, Cancel, QuitBtn quits with the save; a restart brings it all back
    [Fact]
    public void QuitTipSavesAndARestartRestores()
    {
        using Session s = new Session(save: Session.SaveWith(("Coin", 500), ("Diamond", 9), ("pLevel", 2), ("levelNum", 3),
            ("CarMaxLevel", 2), ("CarStr", "4|2:2|1|0|0")));
        s.Do("wait 2");
        s.Do("click MainPanel/FunBtn/btnBuyCar");
        // 500 + 13 (one tick of the level-2 and level-1 cars, 9 + 4) − 100 = 413, saved at the
        // purchase.
        Assert.Equal("413", s.Save()["Coin"]);
        s.Do("wait 3");
        Assert.Equal("413", s.Save()["Coin"]);
        s.Do("focus off");
        // A tick came during the 3 s wait, but the save waits for focus off: 413 + 17 (three cars,
        // 9 + 4 + 4) = 430.
        Assert.Equal("430", s.Save()["Coin"]);
        s.Do("focus on");

        s.Do("key Escape");
        Assert.Equal("确定退出游戏？", s.Text("TipPanel/QuitGame/Title"));
        s.Do("click TipPanel/QuitGame/Cancel");
        Assert.False(s.Shows("TipPanel/"));
        // Cancel closed the quit tip, so there is no button left to click, and the game panel has
        // not opened either.
        Assert.StartsWith("nothing to click at TipPanel/BtnList/Liqu", s.Do("click TipPanel/BtnList/Liqu")[0]);
        Assert.False(s.Shows("GamePanel/"));
        s.Do("key Escape");
        s.Do("click TipPanel/QuitGame/QuitBtn");
        // QuitBtn saves before the exit, so the coins read back match the last save.
        Assert.True(s.Exited);
        Dictionary<string, string> saved = s.Save();
        Assert.Equal("430", saved["Coin"]);

        using Session again = new Session(s.SaveDir);
        again.Do("wait 2");
        Assert.Equal(new List<int> { 1, 1, 2 }, again.Cars());
        Assert.Equal(saved["CarStr"], again.Save()["CarStr"]);
        // 464 is 430 plus 34, two ticks of 17 for the three restored cars.
        Assert.Equal("464", again.Text("Top/Coin/txtCoin"));
        Assert.Equal("9", again.Text("Top/Diamond/txtDiamond"));
        Assert.Equal("2", again.Text("Top/Level/levelBg/txtLevel"));
        Assert.Equal("关卡3", again.Text("MainPanel/LevelNum/Text"));
        // The quit was moments ago, too soon for offline profit, so no panel opens.
        Assert.False(again.Shows("OfflineProfitPanel/"));
    }
}
