/*
 * Singleton UI helper that fans player-data changes out to registered IUpdateInfo listeners.
 * Unregister calls made during that notify loop are queued and applied afterwards. It also formats
 * large decimals as short suffixed strings. Discount and buffer levels are read from PlayerData
 * once, cached, and turned into percentages through the WDShopData tables. It can also open the
 * tip panel.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RCUILogic : SingletonNoMono<RCUILogic>
{
    /// <summary>
    /// Listeners that receive UpdatePlayerInfo; RegisterNotify keeps this list free of duplicates.
    /// </summary>
    List<IUpdateInfo> mNotifyListData = new List<IUpdateInfo>();
    /// <summary>
    /// Removals requested while mLockData is true; EndNotifyData applies them once the notify loop
    /// is finished.
    /// </summary>
    List<IUpdateInfo> mPendingListData = new List<IUpdateInfo>();

    /// <summary>
    /// True only between BeginNotifyData and EndNotifyData, so removals during the loop don't shift
    /// list indices under it.
    /// </summary>
    bool mLockData;
    PlayerData mPlayerData;

    /// <summary>
    /// Thresholds for the short suffixes, each 1000 times the next one down: aa is 10^15, ab 10^18,
    /// ac 10^21, ad 10^24 and ae 10^27.
    /// </summary>
    decimal aeNum = 1000000000000000000000000000m;
    decimal adNum = 1000000000000000000000000m;
    decimal acNum = 1000000000000000000000m;
    decimal abNum = 1000000000000000000m;
    decimal aaNum = 1000000000000000m;
    //万亿
    decimal tNum = 1000000000000;
    //十亿
    decimal bNum = 1000000000;
    //百万
    decimal mNum = 1000000;
    //千
    decimal kNum = 1000;
    /// <summary>
    /// -1 marks a level not read yet; the Get methods fill it from PlayerData on first use.
    /// </summary>
    int mCurDisCountLvl = -1;
    int mCurBufferLvl = -1;


    public int pCurCarMaxLvl = 8;

    /// <summary>
    /// Returns the existing component of type T when there is one and adds it otherwise; a null
    /// transform logs an error and yields null.
    /// </summary>
    public static T AddGetComponent<T>(Transform trans) where T : MonoBehaviour
    {
        T res = null;
        if (null == trans)
        {
            Debug.LogError("Trans is Null");
            return null;
        }
        res = trans.GetComponent(typeof(T)) as T;
        if (null == res)
        {
            res = trans.gameObject.AddComponent(typeof(T)) as T;
        }
        return res;
    }
    //贴图路径
    public static Sprite GetSprite(string path)
    {
        // Loads a SpriteHolder asset from Resources on each call and returns the sprite it holds.
        return Resources.Load<SpriteHolder>(path).pSprite;
    }

    public void RegisterNotify(IUpdateInfo notify)
    {
        // A listener added during a notify loop isn't called in that pass, because the loop bound
        // n is read before the loop starts.
        if (!mNotifyListData.Contains(notify))
        {
            mNotifyListData.Add(notify);
        }
    }

    public void UnregisterNotify(IUpdateInfo notify)
    {
        // During notification the listener is queued instead, and the queue is processed in
        // EndNotifyData.
        if (!mLockData)
        {
            if (mNotifyListData.Contains(notify))
            {
                mNotifyListData.Remove(notify);
            }
        }
        else
        {
            if (!mPendingListData.Contains(notify))
            {
                mPendingListData.Add(notify);
            }
        }
    }

    public void SetPlayerData(PlayerData pd)
    {
        mPlayerData = pd;
        // The data is saved before listeners are notified, so they always receive state that has
        // already been persisted.
        mPlayerData.Save();
        NotifyPlayerInfoUpdate();
    }

    private void NotifyPlayerInfoUpdate()
    {
        this.BeginNotifyData();
        // n is fixed at the start, so the loop only visits listeners that were registered before
        // it began.
        for (int i = 0, n = mNotifyListData.Count; i < n; i++)
        {
            mNotifyListData[i].UpdatePlayerInfo(mPlayerData);
        }
        this.EndNotifyData();
    }

    private void BeginNotifyData()
    {
        mLockData = true;
    }

    private void EndNotifyData()
    {
        // Deferred removals are applied before the lock is released, so a queued listener is never
        // removed while the loop is still running.
        if (mPendingListData.Count > 0)
        {
            for (int i = 0; i < mPendingListData.Count; i++)
            {
                if (mNotifyListData.Contains(mPendingListData[i]))
                {
                    mNotifyListData.Remove(mPendingListData[i]);
                }
            }
            mPendingListData.Clear();
        }
        mLockData = false;
    }


    //大数转换

    public string ChangeBigNumToKMB(decimal bigNum) 
    {
        // Picks the largest threshold that is not above the value. For example, 1234567 takes the
        // m branch and gives "1.23m". Values under 1000 are truncated to an int, so 999.9 gives
        // "999".
        string s = string.Empty;        
        if (bigNum >= aeNum)
        {
            s = CalCulateNum(s, bigNum, aeNum) + "ae";
        }
        else if (bigNum >= adNum)
        {
            s = CalCulateNum(s, bigNum, adNum) + "ad";
        }
        else if (bigNum >= acNum)
        {
            s = CalCulateNum(s, bigNum, acNum) + "ac";
        }
        else if (bigNum >= abNum)
        {
            s = CalCulateNum(s, bigNum, abNum) + "ab";
        }
        else if (bigNum >= aaNum)
        {
            s = CalCulateNum(s, bigNum, aaNum) + "aa";
        }
        else if (bigNum >= tNum)//万亿
        {
            s = CalCulateNum(s, bigNum, tNum) + "t";
        }
        else if (bigNum >= bNum)//十亿
        {
            s = CalCulateNum(s, bigNum, bNum) + "b";
        }
        else if (bigNum >= mNum)//百万
        {
            s = CalCulateNum(s, bigNum, mNum) + "m";
        }
        else if (bigNum >= kNum)//千
        {
            s = CalCulateNum(s, bigNum, kNum) + "k";
        }
        else
        {
            s = ((int)bigNum).ToString();
        }        

        return s;
    }

    /// <summary>
    /// The whole part is the truncated quotient, and the remainder is zero-padded to one digit
    /// fewer than levelNum has. For 1050000 and mNum the remainder 50000 is padded to "050000", and
    /// ".05" is kept, giving "1.05".
    /// </summary>
    private string CalCulateNum(string str, decimal bigNum, decimal levelNum)
    {
        str = ((int)(bigNum / levelNum)).ToString();
        decimal smallNum = decimal.Truncate(bigNum % levelNum);
        // An exact multiple such as 2000000 returns just "2", with no decimal part.
        if (smallNum == 0)
        {
            return str;
        }
        // Padding keeps leading zeros, so the remainder is read as a fraction and not as a whole
        // number. For 1005 with kNum the remainder becomes ".005".
        string xsNum = "." + smallNum.ToString().PadLeft(levelNum.ToString().Length - 1, '0');
        if (xsNum.Length >= 3)//取前两位
        {
            // Keeps the dot and two digits, truncating rather than rounding, so 1009 gives "1.00"
            // before the suffix is added.
            str += xsNum.Substring(0, 3);
        }
        else
        {
            str += xsNum;
        }

        return str;
    }

    public int GetCurDisCountLvl()
    {
        if (mCurDisCountLvl == -1)
        {
            this.RefreshCurDisCountLvl();
        }
        return mCurDisCountLvl;
    }

    public void RefreshCurDisCountLvl()
    {
        // The cached level is one less than the level PlayerData returns, so PlayerData level 1 is
        // cached as 0.
        mCurDisCountLvl = PlayerData.Instance.GetDisCountlvl() - 1;
    }


    public int GetCurBufferLvl()
    {
        if (mCurBufferLvl == -1)
        {
            this.RefreshCurBufferLvl();
        }
        return mCurBufferLvl;
    }

    public void RefreshCurBufferLvl()
    {
        mCurBufferLvl = PlayerData.Instance.GetBufferLvl() - 1;
    }

    public string GetDisCountStr()
    {
        // The value is scaled to a percent and truncated, for example 0.155 gives "15%".
        return ((int)(this.GetDisCountVal() * 100)).ToString() + "%";
    }

    public float GetDisCountVal()
    {
        // Cached level 0 means no discount. Otherwise the table index is the cached level minus
        // one, clamped at 0. For example, PlayerData level 3 is cached as 2 and reads
        // WDShopData.pDisCount[1].
        int lvl = this.GetCurDisCountLvl();
        if (lvl == 0)
        {
            return 0;
        }
        int tmpLvl = lvl - 1;
        if (tmpLvl <= 0)
        {
            tmpLvl = 0;
        }

        return WDShopData.pDisCount[tmpLvl];
    }

    public string GetBufferStr()
    {
        return ((int)(this.GetBufferVal() * 100)).ToString() + "%";
    }

    public float GetBufferVal()
    {
        // Same mapping as GetDisCountVal, but using the buffer level and the WDShopData.pBuffer
        // table.
        int lvl = this.GetCurBufferLvl();
        if (lvl == 0)
        {
            return 0;
        }
        int tmpLvl = lvl - 1;
        if (tmpLvl <= 0)
        {
            tmpLvl = 0;
        }

        return WDShopData.pBuffer[tmpLvl];
    }
    public void showTip(int type,string getStr,string additional)
    {
        // The panel is fetched by its name from UIManage and shown before SetData fills it with
        // the type and strings.
        TipPanel tp = (TipPanel)(UIManage.Instance.GetPanel("TipPanel"));
        tp.Show();
        tp.SetData(type, getStr, additional);
    }
}
