//转盘格子 0..5
public enum eTurnAwardIndex
{
    /// <summary>
    /// Order matters: the values 0 to 5 index TurnTableData's parallel arrays.
    /// </summary>
    Diamond10,
    Diamond30,
    GoldProfit4Hour,
    GoldProfit1Day,
    ProfitAcc2Times,
    ProfitAcc5Times,
}
