/*
 * Pays out the coins earned while the game was closed. NeedShow uses the stored offline timestamp
 * to decide whether to open. Show turns the elapsed time into a capped number of seconds and
 * displays the reward, and the buttons credit it once or twice before hiding. The reward is
 * allCoin per 3 seconds, the same rate as the main screen's base tick.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>离线收益</summary>
public class OfflineProfitPanel : UIBase
{
    private Text txtGetGold;

    private UIButton btnClose;
    private UIButton btnGet;
    private UIButton btnDoubleGet;

    private double offlineSeconds;

    #region 生命期
    void Awake()
    {
        txtGetGold = transform.Find("Bg/txtGetGold").GetComponent<Text>();

        btnClose = transform.Find("btnClose").GetComponent<UIButton>();
        btnClose.OnBindEventClick(OnButtonClick);

        btnGet = transform.Find("Bg/btnGet").GetComponent<UIButton>();
        btnGet.OnBindEventClick(OnButtonClick);

        btnDoubleGet = transform.Find("Bg/btnDoubleGet").GetComponent<UIButton>();
        btnDoubleGet.OnBindEventClick(OnButtonClick);
    }

    public bool NeedShow()
    {
        if (PlayerData.Instance.pOffLineTime != null)
        {
            System.DateTime beginDate = System.DateTime.Parse(PlayerData.Instance.pOffLineTime);
            System.TimeSpan outline = System.DateTime.Now.Subtract(beginDate);
            // Needs at least 10 minutes away and a top car level above 1.
            if (outline.TotalMinutes >= 10 && PlayerData.Instance.CarMaxLevel > 1)
            {
                return true;
            }
        }
        return false;
    }

    public override void Show()
    {
        base.Show();

        // Parses pOffLineTime without its own null check and relies on it being set, as NeedShow
        // checks.
        System.DateTime beginDate = System.DateTime.Parse(PlayerData.Instance.pOffLineTime);
        System.TimeSpan outline = System.DateTime.Now.Subtract(beginDate);
        // Time away is capped at 10 hours, which is 36000 seconds.
        if (outline.TotalHours >= 10)
        {
            offlineSeconds = 36000;
        }
        else
        {
            offlineSeconds = outline.TotalSeconds;
        }

        txtGetGold.text = RCUILogic.Instance.ChangeBigNumToKMB((decimal)GetOfflineProfit());
    }

    public override void Hide()
    {
        base.Hide();
    }
    #endregion

    double GetOfflineProfit()
    {
        // Pays one allCoin per 3 seconds, e.g. 30 minutes (1800 s) with allCoin 100 gives 600 ×
        // 100 = 60000.
        return PlayerData.Instance.allCoin * (offlineSeconds / 3);
    }

    #region 事件
    void OnButtonClick(GameObject go)
    {
        if (go == btnClose.gameObject)
        {
            Hide();
        }
        else if (go == btnGet.gameObject)
        {
            GetMoney(1);
            Hide();
        }
        else if (go == btnDoubleGet.gameObject)
        {
            GetMoney(2);
            Hide();
        }
    }

    void GetMoney(int times)
    {
        PlayerData.Instance.AddMoney((decimal)GetOfflineProfit() * times);
    }
    #endregion

}
