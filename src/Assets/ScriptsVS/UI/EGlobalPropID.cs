//奖励道具ID
public enum EGlobalPropID
{
    /// <summary>
    /// Explicit values keep each ID fixed even if members are reordered.
    /// </summary>
    fiveIncome = 20007,
    tweIncome = 20008,
    FourCoinIncome = 20009,
    DayCoinIncome = 20010,
    tenDiamond = 20011,
    TtenDiamond = 20012,
}
