/*
 * Builds static tables once, when the class is first used. CarCoin reads
 * SmallerCardGlobalData.OutPutDataLevel at indexes 0 to 50, so that table needs at least 51
 * entries.
 */
using System.Linq;

/// <summary>车辆/玩家等级数据表</summary>
public class CarData
{
    //按车等级 0..50
    public static readonly int[] DiftInertia = Enumerable.Range(0, 51).ToArray();
    public static readonly long[] CarCoin = Enumerable.Range(0, 51).Select(l => (long)SmallerCardGlobalData.OutPutDataLevel[l]).ToArray();

    //按车等级 [level-1]: 解锁奖励钻石, 合成经验
    public static readonly string[] GetCoin = Enumerable.Range(1, 50).Select(l => "20005:" + l * 2).ToArray();
    public static readonly int[] CarUpExp = Enumerable.Range(1, 50).Select(l => l * 2).ToArray();

    //按玩家等级 [pLevel-1]: 升级经验, 升级奖励(每5级送一个车位)
    public static readonly int[] CarMaxExp = Enumerable.Range(1, 50).Select(l => l * 10).ToArray();
    /// <summary>
    /// Traced values: level 3 gives "20005:15|20004:3000", level 5 gives "20005:25|20006:1", and
    /// level 45 gives "20005:225|20004:45000", because the 20006 entry stops after level 40.
    /// </summary>
    public static readonly string[] CarGet = Enumerable.Range(1, 50).Select(l => "20005:" + l * 5 + (l % 5 == 0 && l <= 40 ? "|20006:1" : "|20004:" + l * 1000)).ToArray();
}
