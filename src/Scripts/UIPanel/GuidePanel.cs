/*
 * Steps a first-run tutorial through four stages stored in PlayerData.GuidStep, showing one child
 * overlay per stage. Each button press advances GuidStep, then SetGuidStep redraws the overlays.
 * The main-panel start moves to step 2 and loads a level, the in-game start moves to 3, buy-car
 * moves to 4, and the car button ends the guide by setting IsGuid. GamePanel hands control here
 * during step 2 and resumes its countdown when it sees step 3.
 */
using UnityEngine;

public class GuidePanel : UIBase
{

    GameObject mGamePanel;
    UIButton btnGStart;

    UIButton MainStart;
    UIButton BuyCar;
    UIButton ChangeCar;

    GameObject GMainPanel;
    GameObject GBuyCar;
    GameObject GCar;


    /// <summary>
    /// Every overlay except the in-game one is hidden at load; SetGuidStep chooses which to show.
    /// </summary>
    private void Awake()
    {
        mGamePanel = transform.Find("GamePanel").gameObject;
        btnGStart = transform.Find("GamePanel/btnStart").GetComponent<UIButton>();
        btnGStart.OnBindEventClick(ClickButton);

        MainStart = transform.Find("Mainpanel/Start").GetComponent<UIButton>();
        MainStart.OnBindEventClick(ClickButton);

        BuyCar = transform.Find("BuyCar/btnBuyCar").GetComponent<UIButton>();
        BuyCar.OnBindEventClick(ClickButton);

        GMainPanel = transform.Find("Mainpanel").gameObject;
        GMainPanel.SetActive(false);

        GBuyCar = transform.Find("BuyCar").gameObject;
        GBuyCar.SetActive(false);

        GCar = transform.Find("Car").gameObject;
        GCar.SetActive(false);
        ChangeCar = transform.Find("Car/Btn").GetComponent<UIButton>();
        ChangeCar.OnBindEventClick(ClickButton);
    }

    public override void Show()
    {
        base.Show();
        SetGuidStep();
    }

    public override void Hide()
    {
        base.Hide();
    }

    private void SetGuidStep()
    {
        // Exactly one overlay is active for steps 1 to 4; any other value leaves the overlays as
        // they are.
        if (PlayerData.Instance.GuidStep == 1)
        {
            GMainPanel.SetActive(true);
            mGamePanel.SetActive(false);
            GCar.SetActive(false);
            GBuyCar.SetActive(false);
        }
        else if (PlayerData.Instance.GuidStep == 2)
        {
            GMainPanel.SetActive(false);
            mGamePanel.SetActive(true);
            GCar.SetActive(false);
            GBuyCar.SetActive(false);
        }
        else if (PlayerData.Instance.GuidStep == 3)
        {
            GMainPanel.SetActive(false);
            mGamePanel.SetActive(false);
            GCar.SetActive(false);
            GBuyCar.SetActive(true);
        }
        else if (PlayerData.Instance.GuidStep == 4)
        {
            GMainPanel.SetActive(false);
            mGamePanel.SetActive(false);
            GCar.SetActive(true);
            GBuyCar.SetActive(false);
        }
    }

    private void ClickButton(GameObject go)
    {
        if (go == btnGStart.gameObject)
        {
            // Step 3 is the value GamePanel's Update waits for before starting its countdown.
            PlayerData.Instance.GuidStep = 3;
            Hide();
        }
        else if (go == MainStart.gameObject)
        {
            PlayerData.Instance.GuidStep = 2;
            
            // Below level 30, a Common level loads with the car type set from CarMaxLevel; from 30
            // on, the level loads in EndLess mode.
            if (PlayerData.Instance.levelNum < 30)
            {
                LevelSystem.Instance.InitLevel(PlayerData.Instance.levelNum.ToString(), LevelStata.Common);
                PlayerManager.Instance.ChangeCarType(PlayerData.Instance.CarMaxLevel.ToString());
            }
            else
            {
                LevelSystem.Instance.InitLevel(PlayerData.Instance.levelNum.ToString(), LevelStata.EndLess);
            }

            //进入游戏面板
            UIManage.Instance.GetPanel("GamePanel").Show();
   
            // GamePanel.Show has already run with GuidStep at 2, so it skipped its countdown and
            // left this guide in control.
            ShowGameGuide();

            MainPanel ma = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
            if (ma != null)
            {
                ma.Hide();
            }
        }
        else if (go == BuyCar.gameObject)
        {
            PlayerData.Instance.GuidStep = 4;


            // The discounted price starts from a base of 100 and is rounded half up, so a discount
            // of 0.15 gives 85; the discount applies only when the discount level is non-zero.
            int bas = 100;
            float dis = 0.0f;
            if (RCUILogic.Instance.GetCurDisCountLvl() != 0)
            {
                dis = RCUILogic.Instance.GetDisCountVal();
            }
            decimal disCost = bas - (decimal)bas * (decimal)dis;
            disCost = System.Math.Truncate(disCost + 0.5m);
            PlayerData.Instance.ReductMoney(bas);

            MainPanel Mr = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
            if (Mr != null)
            {
                Mr.BtnAddCar(1);
            }
            // Sets the shop price of car 1 to 100 and saves PlayerData so the new step persists.
            PlayerData.Instance.SetShopCarCostVal(1, 100m);
            PlayerData.Instance.Save();
        }
        else if (go == ChangeCar.gameObject)
        {
            PlayerData.Instance.IsGuid = true;
            Hide();
        }

        // Runs after every click, so the overlays always match the step just set, even after Hide.
        SetGuidStep();
    }

    /// <summary>
    /// 每次进入游戏面板显示指引
    /// </summary>
    public void ShowGameGuide()
    {
        // Show also calls SetGuidStep; the in-game overlay is then forced on whatever the step is.
        Show();
        mGamePanel.SetActive(true);
        StartCoroutine(ShowBtnStart());
    }

    System.Collections.IEnumerator ShowBtnStart()
    {
        // The start button appears three seconds after the guide overlay opens.
        yield return new WaitForSeconds(3);
        btnGStart.gameObject.SetActive(true);
    }
}
