/*
 * Holds one player's progress in a single shared instance and persists it through PlayerPrefs.
 * Save writes every field under its own key and then flushes. Load restores the fields only when a
 * save exists, so a first run keeps the field defaults. Coins and diamonds are private decimals,
 * reached only through the money and diamond methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>玩家数据(PlayerPrefs存档)</summary>
public class PlayerData
{
    /// <summary>
    /// The instance is created at type initialisation, so the constructor reads WDShopData.pLevel
    /// at that point and fills 50 shop entries, "1|0" through "50|0".
    /// </summary>
    public static PlayerData Instance = new PlayerData();

    public int CarMaxLevel = 1;
    public int pLevel = 1;
    public int pExp;
    public int levelNum = 1;
    public int GuidStep = 1;
    public int freeTurnTableTimes = GlobalInitData.maxFreeTurnTableTimes;
    public int DisCountLvl;
    public int BufferLvl;

    public float Gain;
    public float incomeTimer;
    public float StartTimer;
    public float DisRecord;

    public ulong allCoin;
    public ulong CoinMainNum;

    public bool IsGuid;
    public bool pMusic = true;
    public bool isFiveIncome;
    public bool istwoIncome;

    public string pOffLineTime;
    public string pCarType = "1";
    public string CarStr = "4|1:1|0|0|0";
    public string GetStr;
    public List<string> pListShopCar = new List<string>();

    decimal mCoin;
    decimal mDiamond;
    string mDay;

    public PlayerData()
    {
        for (int i = 1; i <= WDShopData.pLevel.Length; i++)
        {
            pListShopCar.Add(i + "|0");
        }
    }

    public void AddMoney(decimal val)
    {
        mCoin += val;
    }

    public void AddCoin(decimal val)
    {
        AddMoney(val);
    }

    public void ReductMoney(decimal val)
    {
        // The balance is clamped at zero: taking 80 from 50 leaves 0, not -30.
        mCoin = Math.Max(0, mCoin - val);
    }

    public bool EnoughMoney(decimal val)
    {
        return mCoin >= val;
    }

    public decimal GetMoney()
    {
        return mCoin;
    }

    public void AddDiamond(decimal val)
    {
        mDiamond += val;
    }

    public decimal GetDiamond()
    {
        return mDiamond;
    }

    public bool IsEnoughDiamond(int val)
    {
        return mDiamond >= val;
    }

    public void SetShopCarCostVal(int id, decimal val)
    {
        // Entries are "id|value" stored at index id - 1, so ids run from 1 to 50.
        // SetShopCarCostVal(3, 250) writes "3|250" to index 2.
        pListShopCar[id - 1] = id + "|" + val;
    }

    public int GetDisCountlvl()
    {
        // The stored levels are zero-based, and both getters report them one higher.
        return DisCountLvl + 1;
    }

    public int GetBufferLvl()
    {
        return BufferLvl + 1;
    }

    //新的一天第一次启动时为true
    public bool ZeroUpdateData()
    {
        // Uses the local date. mDay is saved and loaded, so after Load the first call on a new day
        // returns true and later calls that day return false.
        string today = DateTime.Now.ToString("yyyy-MM-dd");
        if (mDay == today)
        {
            return false;
        }
        mDay = today;
        return true;
    }

    public void Save()
    {
        PlayerPrefs.SetInt("CarMaxLevel", CarMaxLevel);
        PlayerPrefs.SetInt("pLevel", pLevel);
        PlayerPrefs.SetInt("pExp", pExp);
        PlayerPrefs.SetInt("levelNum", levelNum);
        PlayerPrefs.SetInt("GuidStep", GuidStep);
        PlayerPrefs.SetInt("freeTurnTableTimes", freeTurnTableTimes);
        PlayerPrefs.SetInt("DisCountLvl", DisCountLvl);
        PlayerPrefs.SetInt("BufferLvl", BufferLvl);
        PlayerPrefs.SetFloat("Gain", Gain);
        PlayerPrefs.SetFloat("incomeTimer", incomeTimer);
        PlayerPrefs.SetFloat("DisRecord", DisRecord);
        // PlayerPrefs holds only ints, floats and strings. The ulong, the decimals and the shop
        // list are therefore written as strings, and Load parses them back.
        PlayerPrefs.SetString("allCoin", allCoin.ToString());
        PlayerPrefs.SetInt("IsGuid", IsGuid ? 1 : 0);
        PlayerPrefs.SetInt("pMusic", pMusic ? 1 : 0);
        PlayerPrefs.SetInt("isFiveIncome", isFiveIncome ? 1 : 0);
        PlayerPrefs.SetInt("istwoIncome", istwoIncome ? 1 : 0);
        // A null pOffLineTime skips the write, so any value saved earlier stays under that key.
        if (pOffLineTime != null)
        {
            PlayerPrefs.SetString("pOffLineTime", pOffLineTime);
        }
        PlayerPrefs.SetString("pCarType", pCarType);
        PlayerPrefs.SetString("CarStr", CarStr);
        // A null GetStr is saved as empty, so after Load it reads "" rather than null.
        PlayerPrefs.SetString("GetStr", GetStr ?? "");
        PlayerPrefs.SetString("pListShopCar", string.Join(",", pListShopCar));
        PlayerPrefs.SetString("Coin", mCoin.ToString());
        PlayerPrefs.SetString("Diamond", mDiamond.ToString());
        PlayerPrefs.SetString("Day", mDay ?? "");
        PlayerPrefs.Save();
    }

    public void Load()
    {
        // CarStr marks that a save exists. Without it every field keeps its default, as on a first
        // run.
        if (!PlayerPrefs.HasKey("CarStr"))
        {
            return;
        }
        CarMaxLevel = PlayerPrefs.GetInt("CarMaxLevel");
        pLevel = PlayerPrefs.GetInt("pLevel");
        pExp = PlayerPrefs.GetInt("pExp");
        levelNum = PlayerPrefs.GetInt("levelNum");
        GuidStep = PlayerPrefs.GetInt("GuidStep");
        freeTurnTableTimes = PlayerPrefs.GetInt("freeTurnTableTimes");
        DisCountLvl = PlayerPrefs.GetInt("DisCountLvl");
        BufferLvl = PlayerPrefs.GetInt("BufferLvl");
        Gain = PlayerPrefs.GetFloat("Gain");
        incomeTimer = PlayerPrefs.GetFloat("incomeTimer");
        DisRecord = PlayerPrefs.GetFloat("DisRecord");
        allCoin = ulong.Parse(PlayerPrefs.GetString("allCoin"));
        IsGuid = PlayerPrefs.GetInt("IsGuid") == 1;
        pMusic = PlayerPrefs.GetInt("pMusic") == 1;
        isFiveIncome = PlayerPrefs.GetInt("isFiveIncome") == 1;
        istwoIncome = PlayerPrefs.GetInt("istwoIncome") == 1;
        if (PlayerPrefs.HasKey("pOffLineTime"))
        {
            pOffLineTime = PlayerPrefs.GetString("pOffLineTime");
        }
        pCarType = PlayerPrefs.GetString("pCarType");
        CarStr = PlayerPrefs.GetString("CarStr");
        GetStr = PlayerPrefs.GetString("GetStr");
        // Splitting on ',' rebuilds the list that Save joined. The entries hold no commas, since
        // each is "id|value".
        pListShopCar = new List<string>(PlayerPrefs.GetString("pListShopCar").Split(','));
        mCoin = decimal.Parse(PlayerPrefs.GetString("Coin"));
        mDiamond = decimal.Parse(PlayerPrefs.GetString("Diamond"));
        mDay = PlayerPrefs.GetString("Day");
    }
}
