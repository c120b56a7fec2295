/*
 * Static, writable game settings: gold animation speed, gold reward multiplier, unlock level and
 * an ads drop-box switch.
 */
using UnityEngine;
using System.Security.Cryptography;

public class SmallerCardShareData {
    public static float GoldAniSpeed = 1f;
    /// <summary>
    /// 金币最终奖励需要乘上此参数
    /// </summary>
    public static ulong GoldMultiple = 1;

    public static int UnLockLevel = 1;

    public static bool UseAdsDropBox = true;
}
