/// <summary>
/// Holds one game-wide constant, which the compiler copies into each place that reads it.
/// </summary>
public class GlobalInitData
{
    //每日免费转盘次数
    public const int maxFreeTurnTableTimes = 3;
}
