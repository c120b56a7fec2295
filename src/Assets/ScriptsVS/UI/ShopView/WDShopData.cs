/*
 * Builds the shop tables once, from formulas and literals. They cover car prices and diamond costs
 * for levels 1 to 50, plus the four-step discount and income-boost upgrades with their generated
 * names and descriptions.
 */
using System;
using System.Linq;

/// <summary>商店数据表: 商店车 id = 车等级 1..50, 折扣与收益加成等级</summary>
public class WDShopData
{
    public static readonly int[] pLevel = Enumerable.Range(1, 50).ToArray();
    /// <summary>
    /// Each level multiplies the price by 2.2 before rounding. Level 1 costs 100, level 2 costs
    /// 220, and level 3 costs 484 (100 × 2.2²).
    /// </summary>
    public static readonly decimal[] pFirstPay = pLevel.Select(l => decimal.Round((decimal)(100 * Math.Pow(2.2, l - 1)))).ToArray();
    public static readonly int[] pDiamond = pLevel.Select(l => l * 5).ToArray();

    //购车折扣
    public static readonly float[] pDisCount = { 0.05f, 0.1f, 0.2f, 0.25f };
    public static readonly string[] pDisCountName = pDisCount.Select((d, i) => "购车折扣Lv" + (i + 1)).ToArray();
    public static readonly string[] pDisCountInfo = pDisCount.Select(d => "购车价格降低" + d * 100 + "%").ToArray();
    public static readonly decimal[] pDisCountPay = { 5000, 100000, 2000000, 40000000 };

    //收益加成
    public static readonly float[] pBuffer = { 0.1f, 0.2f, 0.5f, 1f };
    public static readonly string[] pBufferName = pBuffer.Select((d, i) => "收益加成Lv" + (i + 1)).ToArray();
    public static readonly string[] pBufferInfo = pBuffer.Select(d => "金币收益提高" + d * 100 + "%").ToArray();
    public static readonly decimal[] pBufferPay = { 10000, 200000, 4000000, 80000000 };
}
