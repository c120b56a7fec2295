/// <summary>转盘奖励, 按 eTurnAwardIndex 顺序; fProbability 为百分比, 合计100</summary>
public class TurnTableData
{
    public static readonly string[] desProbability = { "10钻石", "30钻石", "4小时金币收益", "1天金币收益", "2倍收益180秒", "5倍收益180秒" };
    public static readonly float[] fProbability = { 30, 15, 25, 10, 15, 5 };
}
