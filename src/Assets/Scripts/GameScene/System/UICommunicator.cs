/*
 * Dispatches a string code passed to GetAD to UI panels and PlayerData, finding panels by name
 * through UIManage. Codes "1" and "3" to "9" each run one branch, while "2" and any other string
 * do nothing. Codes "4" and "5" run the same loop over PlayerData.GetStr, a '|'-separated list of
 * key:value entries. Code "6" reuses NotifyShopCarAdEvent.
 */
using System.Linq;
using UnityEngine;

public class UICommunicator : MonoSingleton<UICommunicator>
{
    /// <summary>
    /// 界面上方车免广更新
    /// </summary>
    public void NotifyShopCarAdEvent()
    {
        WDShopPanel shopPanel = (WDShopPanel)UIManage.Instance.GetPanel("WDShopPanel");
        // The shop is notified only when the panel exists and its GameObject is active. Otherwise
        // the call is ignored.
        if (shopPanel != null && shopPanel.gameObject.activeSelf)
        {
            Debug.LogError("NotifyShopCarAdEvent");
            shopPanel.NotifyCarBuy();
        }
    }
    public void GetAD(string Str)
    {
        Debug.Log("getAD  :  " + Str);
        if (Str == "1")
        {

            UIManage.Instance.GetPanel("MainPanel").Show();
        }
        else  if (Str == "2")
        {


        }
        else if (Str == "3")
        {
            TurnTablePanel turnTablePanel = (TurnTablePanel)UIManage.Instance.GetPanel("TurnTablePanel");
            // A free spin is consumed only when the panel exists and the count is above zero. A
            // zero count leaves the turntable untouched.
            if (turnTablePanel != null && PlayerData.Instance.freeTurnTableTimes > 0)
            {
                PlayerData.Instance.freeTurnTableTimes--;
                turnTablePanel.SetFreeText();
                turnTablePanel.SetTurn(true);
            }
        }
        else if (Str == "4")
        {
            // Example: GetStr "20005:10|20004:50" gives AddDiamond(20) and AddMoney(100). Entries
            // with other keys are skipped, and a non-numeric value makes int.Parse throw.
            for (int i = 0; i < PlayerData.Instance.GetStr.Split('|').Count(); i++)
            {
                if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20005")
                {
                    PlayerData.Instance.AddDiamond(int.Parse(PlayerData.Instance.GetStr.Split('|')[i].Split(':')[1])*2);
                }
                else if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20004")
                {
                    PlayerData.Instance.AddMoney(int.Parse(PlayerData.Instance.GetStr.Split('|')[i].Split(':')[1]) * 2);
                }
                   
                    else if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20006")
                {
                    MainPanel mainPanel = (MainPanel)UIManage.Instance.GetPanel("MainPanel");
                    if (mainPanel != null)
                    {
                        // A 20006 entry ignores its value and adds a car space once per matching
                        // entry.
                        mainPanel.BtnAddCarSpace();
                    }
                }
            }
        }
        else if (Str == "5")
        {
            // Same handling as code "4".
            for (int i = 0; i < PlayerData.Instance.GetStr.Split('|').Count(); i++)
            {
                if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20005")
                {
                    PlayerData.Instance.AddDiamond(int.Parse(PlayerData.Instance.GetStr.Split('|')[i].Split(':')[1])*2);
                }
                else if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20004")
                {
                    PlayerData.Instance.AddMoney(int.Parse(PlayerData.Instance.GetStr.Split('|')[i].Split(':')[1]) * 2);
                }
                else if (PlayerData.Instance.GetStr.Split('|')[i].Split(':')[0] == "20006")
                {
                    MainPanel mainPanel = (MainPanel)UIManage.Instance.GetPanel("MainPanel");
                    if (mainPanel != null)
                    {
                        mainPanel.BtnAddCarSpace();
                    }
                }
            }
        }
        else if (Str == "6")
        {
            NotifyShopCarAdEvent();
        }
        else if (Str == "7")
        {
            GamePanel gamePanel = (GamePanel)UIManage.Instance.GetPanel("GamePanel");
            if (gamePanel != null)
            {
                gamePanel.ADResurgenceCallBack();
            }
        }else if(Str == "8")
        {
            GamePanel gamePanel = (GamePanel)UIManage.Instance.GetPanel("GamePanel");
            if (gamePanel != null)
            {
                gamePanel.ADDoubleAwardCallBack();
            }
        }
        else if (Str == "9")
        {
            MainPanel mainPanel = (MainPanel)UIManage.Instance.GetPanel("MainPanel");
            if (mainPanel != null)
            {
                // The level is clamped to at least 1. For example, CarMaxLevel 5 gives 3, and
                // CarMaxLevel 2 gives 1.
                mainPanel._scGame.GameAdsCar(Mathf.Max(1, PlayerData.Instance.CarMaxLevel - 2));
            }
        }
            
               
    }
}
