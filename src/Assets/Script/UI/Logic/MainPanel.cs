/*
 * Runs the main screen of the car-merging game. Awake finds the child widgets, binds every button
 * to OnButtonClick and restores the parking grid from PlayerData.CarStr. Show refreshes the car
 * id, price, level bar and 3D model, opens the offline-profit and guide panels when needed, and
 * starts UpCoin every three seconds. Update runs each frame to reprice the shop car, redraw the
 * counters, spin the model and copy the grid state back into PlayerData. The grid calls back
 * through ISmallerCard on merges and upgrades, which raise experience, record the top car level
 * and save.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Collections;

public class MainPanel : UIBase, ISmallerCard
{
    private GameObject DoubleCoinEffect;

    private Text txtLevel;
    private Image imgLevelBar;
    private Text txtDiamond;
    private Text txtCoin;
    private Text txtCoinAddSpeed;

    private UIButton btnTurnTable;
    private UIButton btnCoinSupply;
    private UIButton btnSetting;
    private UIButton btnSign;
    private UIButton btnTask;
    private UIButton btnSpeedUp;
    private UIButton btnShop;
    private UIButton btnGame;
    private Image imgSelectShop;

    private UIButton btnBuyCar;
    private Image imgSelectBuyCar;
    private Image imgCar;
    private Image imgCostProp;
    private Text txtCost;

    /// <summary>
    /// Undiscounted price of the next shop car, rounded to a whole number by RefreshCost and read
    /// by the buy button.
    /// </summary>
    private decimal CarCost;

    private Text txtCoinAddition;

    #region 合车field
    public SmallerCardGame _scGame;
    Transform _gameNode;
    /// <summary>
    /// Shop car id derived from CarMaxLevel by RefreshCarId; it is 1-based, so the price tables are
    /// indexed with CarID - 1.
    /// </summary>
    private int CarID;
    private double CarAllCost;
    private Image TipShow;
    private Text TipText;
    /// <summary>
    /// 1 while a tip is on screen and 0 otherwise; TipHide drops any request made while it is 1.
    /// </summary>
    private int TipNum;
    private Text LevelNum;//选关卡
    #endregion

    #region Model
    /// <summary>
    /// Model yaw in degrees, raised by one each frame in Update without wrapping.
    /// </summary>
    float RotationY = 0;
    GridLayoutGroup CarPos;
    RawImage CarMode;
    Vector3 CarModePos = new Vector3(20f, -13.67f, 10f);//车模位置
    Vector3 CarCameraRation = new Vector3(25, 0, 0);//车模旋转
    /// <summary>
    /// Created lazily by DisPlayRenderIdle and released and set to null by Hide.
    /// </summary>
    RenderIdleUnit mIdleUnitCar;
    #endregion

    /// <summary>
    /// UP AllCars Output
    /// </summary>
    /// <param name="output">output</param>
    public void UpAllCarsOutput(ulong output)
    {
        // UpCoin adds this amount, times the gain multiplier, every three seconds, and the offline
        // profit is also based on it.
        PlayerData.Instance.allCoin = output;
    }

    /// <summary>
    /// UP Analysis (车升级
    /// </summary>
    /// <param name="level">car level</param>
    public void UpDragAnalysis(int level)
    {
        //升级过后资源加载和金币的获得
        //保存车的最大数值
        PlayerData.Instance.CarMaxLevel = level;
        // Redraws the spinning model so that it shows the new top level.
        DisPlayRenderIdle();
        // The tip reads CarData.GetCoin at level - 1, so it is shown only for levels 1 to 50.
        if (level <= 50)
        {
            RCUILogic.Instance.showTip(1, CarData.GetCoin[level - 1], CarData.GetCoin[level - 1]);
        }
        // Keeps the grid's unlock limit equal to the newly stored top level.
        SmallerCardShareData.UnLockLevel = PlayerData.Instance.CarMaxLevel;
    }

    public void ClickAdsGift()
    {
        SystemCaller.Instance.DisplayADNotify("9");
    }

    /// <summary>
    /// Smaller Card Action
    /// </summary>
    public void SmallerCardAction()
    {
        // Copies the grid's level info string into PlayerData and writes it out through Save.
        PlayerData.Instance.CarStr = _scGame.GetLevelInfo();
        PlayerData.Instance.Save();
    }

    public bool BtnAddCar(int carid)
    {
        bool tempisSuccess = false;
        // A false result from GameAddCar is treated as a full grid: a one-second tip is shown and
        // nothing else changes.
        if (_scGame.GameAddCar(carid))
        {
            tempisSuccess = true;
        }
        else
        {
            tempisSuccess = false;
            StartCoroutine(TipHide(1, "没有多余的车位"));
        }

        return tempisSuccess;
    }

    public void BtnAddCarSpace()
    {
        _scGame.GameLevelUp();
    }

    public void EachDragMerge(int level)
    {
        //是否合成
        SEHAudioManager.Instance.PlayAudio("merge", false, true, AudioType.Sound);
        // Experience stops accruing at level 50, but the threshold check below still runs.
        if (PlayerData.Instance.pLevel < 50)
        {
            PlayerData.Instance.pExp += CarData.CarUpExp[level - 1];
        }

        // On reaching the threshold the level rises by one and experience resets to zero, so any
        // excess is lost. For example, 95 + 10 against a threshold of 100 gives the next level
        // with 0 experience.
        if (PlayerData.Instance.pExp >= CarData.CarMaxExp[PlayerData.Instance.pLevel - 1])
        {
            PlayerData.Instance.pLevel++;
            PlayerData.Instance.pExp = 0;

            RCUILogic.Instance.showTip(2, CarData.CarGet[PlayerData.Instance.pLevel - 1], null);
        }

        // Bar fill is experience divided by the current level's threshold; pLevel must be at least
        // 1 to index CarMaxExp.
        imgLevelBar.fillAmount = (float)PlayerData.Instance.pExp / (float)CarData.CarMaxExp[PlayerData.Instance.pLevel - 1];

        // A merge can change which car the shop offers, so the id and icon are recomputed before
        // the layout is saved.
        RefreshCarId();

        PlayerData.Instance.CarStr = _scGame.GetLevelInfo();
        PlayerData.Instance.Save();
    }


    #region 初始化

    void Awake()
    {
        DoubleCoinEffect = transform.Find("EUI_gold").gameObject;
        txtLevel = transform.Find("Top/Level/levelBg/txtLevel").GetComponent<Text>();
        imgLevelBar = transform.Find("Top/Level/barBg/imgBar").GetComponent<Image>();
        txtDiamond = transform.Find("Top/Diamond/txtDiamond").GetComponent<Text>();
        txtCoin = transform.Find("Top/Coin/txtCoin").GetComponent<Text>();
        txtCoinAddSpeed = transform.Find("Top/Coin/txtCoinAddSpeed").GetComponent<Text>();
        txtCoinAddition = transform.Find("Top/txtCoinAddition").GetComponent<Text>();

        btnTurnTable = transform.Find("FunBtn/btnTurnTable").GetComponent<UIButton>();
        btnTurnTable.OnBindEventClick(OnButtonClick);

        btnCoinSupply = transform.Find("FunBtn/btnCoinSupply").GetComponent<UIButton>();
        btnCoinSupply.OnBindEventClick(OnButtonClick);

        btnSetting = transform.Find("FunBtn/btnSetting").GetComponent<UIButton>();
        btnSetting.OnBindEventClick(OnButtonClick);

        btnSign = transform.Find("FunBtn/btnSign").GetComponent<UIButton>();
        btnSign.OnBindEventClick(OnButtonClick);

        btnTask = transform.Find("FunBtn/btnTask").GetComponent<UIButton>();
        btnTask.OnBindEventClick(OnButtonClick);

        btnSpeedUp = transform.Find("FunBtn/btnSpeedUp").GetComponent<UIButton>();
        btnSpeedUp.OnBindEventClick(OnButtonClick);

        btnShop = transform.Find("FunBtn/btnShop").GetComponent<UIButton>();
        btnShop.OnBindEventClick(OnButtonClick);
        imgSelectShop = transform.Find("FunBtn/btnShop/imgSelect").GetComponent<Image>();

        //开始战斗
        btnGame = transform.Find("btnGame").GetComponent<UIButton>();
        btnGame.OnBindEventClick(OnButtonClick);

        btnBuyCar = transform.Find("FunBtn/btnBuyCar").GetComponent<UIButton>();
        btnBuyCar.OnBindEventClick(OnButtonClick);
        imgSelectBuyCar = transform.Find("FunBtn/btnBuyCar/imgSelect").GetComponent<Image>();
        imgCar = transform.Find("FunBtn/btnBuyCar/imgCar").GetComponent<Image>();
        imgCostProp = transform.Find("FunBtn/btnBuyCar/imgCostProp").GetComponent<Image>();
        txtCost = transform.Find("FunBtn/btnBuyCar/imgCostProp/txtCost").GetComponent<Text>();

        LevelNum = transform.Find("LevelNum/Text").GetComponent<Text>();
        CarMode = transform.Find("RawImage").GetComponent<RawImage>();
        CarPos= transform.Find("ParkingSpace").GetComponent<GridLayoutGroup>();
        // Lets only the first Show after Awake check for offline profit.
        canShowOfflineProfit = true;

        _gameNode = transform.Find("ParkingSpace");
        // A grid assigned in the inspector is kept; otherwise one is built under ParkingSpace.
        if (_scGame == null)
        {
            _scGame = SmallerCardResource.GetSmallerCard(_gameNode);
            _scGame.CreateIt();
        }

        TipShow = transform.Find("Tip").GetComponent<Image>();
        TipShow.gameObject.SetActive(false);

        // Restores the saved layout before the first Show, which later re-applies the grid's own
        // state.
        _scGame.SetLevelInfo(PlayerData.Instance.CarStr);
        TipText = transform.Find("Tip/Text/").GetComponent<Text>();
    }

    public void DisPlayRenderIdle() 
    {
        // Reused across calls until Hide releases it; after that, the next call builds a fresh
        // one.
        if (mIdleUnitCar == null)
        {
            mIdleUnitCar = new RenderIdleUnit(CarMode);
        }
        mIdleUnitCar.ClearIdles(-0.5f);
        mIdleUnitCar.pRenderTexObj.pCameraOrthographicSize = 0.5f;
        // The model name follows the top level, e.g. CarMaxLevel 7 loads Car_7.
        mIdleUnitCar.ShowCar($"Car_{PlayerData.Instance.CarMaxLevel}", CarModePos, new Vector3(0.5f, 0.5f, 0.5f));
        mIdleUnitCar.setRenderCamera(CarCameraRation);
    }
    #endregion

    public override void Show()
    {
        base.Show();
        // CarID must be set before RefreshCost runs, because RefreshCost indexes the price tables
        // with it.
        RefreshCarId();

        UpdateResourceUI();
        UpCoin();

        #region go
        ShowOfflinePanel();

        _scGame.ShowIt(this);
        _scGame.SetLevelInfo(_scGame.GetLevelInfo());

        RefreshCost();

        // Cancelling first keeps repeated Show calls from stacking several 3-second coin timers.
        CancelInvoke("UpCoin");
        InvokeRepeating("UpCoin", 0, 3);
        // Must run before Update, which rotates mIdleUnitCar without a null check.
        DisPlayRenderIdle();

        imgLevelBar.fillAmount = (float)PlayerData.Instance.pExp / (float)CarData.CarMaxExp[PlayerData.Instance.pLevel - 1];

        SEHAudioManager.Instance.PlayAudio("backgound", true, true, AudioType.Sound);

        if (PlayerData.Instance.IsGuid == false)
        { 
            UIManage.Instance.GetPanel("GuidePanel").Show();
        }

        SystemCaller.Instance.DisplayBannerNotify("2");
        #endregion
        SmallerCardShareData.UnLockLevel = PlayerData.Instance.CarMaxLevel;
    }

    /// <summary>
    /// Maps the top car level to the shop car id, e.g. level 3 gives 1, 7 gives 3, 15 gives 10, 25
    /// gives 19, 35 gives 28 and 45 gives 37. The last branch only sees 41 to 50, since 31 to 40
    /// are taken earlier. Levels above 50 keep the previous CarID.
    /// </summary>
    void RefreshCarId() 
    {
        if (PlayerData.Instance.CarMaxLevel <= 5)
        {
            CarID = 1;
        }
        else if (PlayerData.Instance.CarMaxLevel <= 10 && PlayerData.Instance.CarMaxLevel > 5)
        {
            CarID = PlayerData.Instance.CarMaxLevel - 4;
        }
        else if (PlayerData.Instance.CarMaxLevel <= 20 && PlayerData.Instance.CarMaxLevel > 10)
        {
            CarID = PlayerData.Instance.CarMaxLevel - 5;
        }
        else if (PlayerData.Instance.CarMaxLevel <= 30 && PlayerData.Instance.CarMaxLevel > 20)
        {
            CarID = PlayerData.Instance.CarMaxLevel - 6;
        }
        else if (PlayerData.Instance.CarMaxLevel <= 40 && PlayerData.Instance.CarMaxLevel > 30)
        {
            CarID = PlayerData.Instance.CarMaxLevel - 7;
        }
        else if (PlayerData.Instance.CarMaxLevel <= 50 && PlayerData.Instance.CarMaxLevel > 30)
        {
            CarID = PlayerData.Instance.CarMaxLevel - 8;
        }
        imgCar.sprite = RCUILogic.GetSprite("Image/GetPanel/" + CarID);
    }

    bool canShowOfflineProfit;
    void ShowOfflinePanel()
    {
        if (!canShowOfflineProfit)
            return;

        OfflineProfitPanel panel = (OfflineProfitPanel)UIManage.Instance.GetPanel("OfflineProfitPanel");
        if (panel.NeedShow())
        {
            panel.Show();
        }

        canShowOfflineProfit = false;
    }

    /// <summary>
    /// 按钮点击
    /// </summary>
    void OnButtonClick(GameObject go)
    {
        Debug.Log("点击按钮" + go.name);

        if (go == btnTurnTable.gameObject)
        {
            TurnTablePanel dlg = (TurnTablePanel)UIManage.Instance.GetPanel("TurnTablePanel");
            if (dlg != null)
                dlg.Show();
        }
        else if (go == btnCoinSupply.gameObject)
        {
        }
        else if (go == btnSetting.gameObject)
        {
            // The branch is chosen by the old setting: the two child icons swap and the background
            // track starts or stops before pMusic is flipped.
            if (PlayerData.Instance.pMusic == false)
            {
                btnSetting.transform.GetChild(0).gameObject.SetActive(true);
                btnSetting.transform.GetChild(1).gameObject.SetActive(false);
                SEHAudioManager.Instance.PlayAudio("backgound", false, true, AudioType.Sound);
            }
            else
            {
                btnSetting.transform.GetChild(0).gameObject.SetActive(false);
                btnSetting.transform.GetChild(1).gameObject.SetActive(true);
                SEHAudioManager.Instance.StopAudio("backgound");
            }
            PlayerData.Instance.pMusic = !PlayerData.Instance.pMusic;
        }
        else if (go == btnSign.gameObject)
        {
        }
        else if (go == btnTask.gameObject)
        {
        }
        else if (go == btnSpeedUp.gameObject)
        {

        }
        else if (go == btnShop.gameObject)
        {
            WDShopPanel dlg = (WDShopPanel)UIManage.Instance.GetPanel("WDShopPanel");
            if (dlg != null)
                dlg.Show();
        }
        else if (go == btnBuyCar.gameObject)
        {
            // The discount fraction applies only while RCUILogic reports a non-zero discount
            // level.
            float DisCount = 0;

            if (RCUILogic.Instance.GetCurDisCountLvl() != 0)
            {
                DisCount = RCUILogic.Instance.GetDisCountVal();
            }


            // The discounted price is rounded half up to a whole number. For example, a cost of
            // 200 with a 0.25 discount gives 150, and 107.5 would round to 108.
            decimal tempCarCost = CarCost - CarCost * (decimal)DisCount;

            tempCarCost = decimal.Truncate(tempCarCost * 1 + 0.5m) / 1;

            bool tempIsEnough = PlayerData.Instance.EnoughMoney(tempCarCost);
            if (tempIsEnough)
            {
                // The car is placed before any money is taken, so a full grid costs nothing and
                // the method returns without saving or repricing.
                if (BtnAddCar(CarID))
                {
                    PlayerData.Instance.ReductMoney(tempCarCost);
                }
                else
                {
                    return;
                }
                // Records the undiscounted CarCost for this id; RefreshCost then derives the next
                // price from the shop list in PlayerData.
                PlayerData.Instance.SetShopCarCostVal(CarID, CarCost);
                PlayerData.Instance.Save();
                RefreshCost();
            }
            else
            {
                StartCoroutine(TipHide(1, "金币不足"));
            }
        }
        else if (go == btnGame.gameObject)
        {
            // Levels below 38 start a normal stage with the player car set to the top car level.
            // From 38 on, endless mode starts and the car type is left unchanged.
            if (PlayerData.Instance.levelNum < 38)
            {
                LevelSystem.Instance.InitLevel(PlayerData.Instance.levelNum.ToString(), LevelStata.Common);
                PlayerManager.Instance.ChangeCarType(PlayerData.Instance.CarMaxLevel.ToString());
            }
            else
            {
                LevelSystem.Instance.InitLevel(PlayerData.Instance.levelNum.ToString(), LevelStata.EndLess);
            }

            UIManage.Instance.GetPanel("GamePanel").Show();
            Hide();
        }
    }


    void Update()
    {
        // Runs every frame, so the shown price keeps following the shop list even when no purchase
        // happened here.
        RefreshCost();

        UpdateResourceUI();
        // Spins the model one degree per frame around the vertical axis.
        mIdleUnitCar.pIdleTrans.localEulerAngles = new Vector3(0, RotationY, 0);
        RotationY++;
        txtCoin.text = RCUILogic.Instance.ChangeBigNumToKMB(PlayerData.Instance.GetMoney());

        // The layout is copied into PlayerData every frame but written out only where Save is
        // called.
        PlayerData.Instance.CarStr = _scGame.GetLevelInfo();
        ChangeTextSize(PlayerData.Instance.CoinMainNum, (ulong)PlayerData.Instance.GetMoney());

        // GoldAniSpeed is 1 with no gain and Gain + 1 otherwise.
        if (PlayerData.Instance.Gain == 0)
        {
            SmallerCardShareData.GoldAniSpeed = 1;
        }
        else{
            SmallerCardShareData.GoldAniSpeed = PlayerData.Instance.Gain + 1;
            // With a gain active, StartTimer counts down. When it expires, TextChange pulses the
            // coin text and resets the timer, which gives a repeating pulse.
            if (PlayerData.Instance.StartTimer > 0)
            {
                PlayerData.Instance.StartTimer -= Time.deltaTime;
                if (PlayerData.Instance.StartTimer <= 0)
                {
                    StartCoroutine(TextChange(0.2f));
                }
            }

        }
        _scGame.GameSpeedUp();
    }

    /// <summary>
    /// Pulses only when money rises above the last recorded value. After a drop, CoinMainNum stays
    /// higher, so no pulse comes until money passes it again.
    /// </summary>
    void ChangeTextSize(ulong befor,ulong Now)
    {
        if (befor < Now)
        {
            StartCoroutine(TextChange(0.3f));
            PlayerData.Instance.CoinMainNum = (ulong)PlayerData.Instance.GetMoney();
        }
    }

    IEnumerator TextChange(float timer)
    {            
        // Grows the coin text to 1.5 times its size over timer seconds, then shrinks it back over
        // the same time.
        txtCoin.transform.DOScale(Vector3.one * 1.5f, timer);
        yield return new WaitForSeconds(timer);
        txtCoin.transform.DOScale(Vector3.one * 1f, timer);
        // Re-arms the countdown that Update uses for repeated pulses; a larger gain gives a
        // shorter interval.
        PlayerData.Instance.StartTimer = 3 / (PlayerData.Instance.Gain + 1);
    }

    /// <summary>更新UI</summary>
    public void UpdateResourceUI()
    {
        txtLevel.text = PlayerData.Instance.pLevel.ToString();
        txtDiamond.text = PlayerData.Instance.GetDiamond().ToString();
        // The shown rate uses the same multiplier as UpCoin: 1 when Gain is 0 and Gain otherwise,
        // so Gain 0 and Gain 1 both show allCoin. The percentage label below shows (Gain + 1) ×
        // 100, e.g. 300% for Gain 2.
        if(PlayerData.Instance.Gain == 0)
        {
            txtCoinAddSpeed.text = RCUILogic.Instance.ChangeBigNumToKMB((decimal)(PlayerData.Instance.allCoin * (PlayerData.Instance.Gain + 1)));
        }
        else
        {
            txtCoinAddSpeed.text = RCUILogic.Instance.ChangeBigNumToKMB((decimal)(PlayerData.Instance.allCoin * PlayerData.Instance.Gain));
        }
        
        txtCoinAddition.text = (PlayerData.Instance.Gain + 1) * 100 + "%";
        if (PlayerData.Instance.levelNum < 38)
        {
            LevelNum.text = "关卡" + PlayerData.Instance.levelNum.ToString();
        }
        else
        {
            LevelNum.text = "距离赛";
        }


    }

    //每3秒自增一次金币
    void UpCoin()
    {

        // Credits one 3-second tick: allCoin × 1 when Gain is 0 and allCoin × Gain otherwise, e.g.
        // allCoin 50 with Gain 3 adds 150.
        if(PlayerData.Instance.Gain == 0)
        {
            PlayerData.Instance.AddMoney((decimal)PlayerData.Instance.allCoin * (decimal)(PlayerData.Instance.Gain + 1));
        }
        else
        {
            PlayerData.Instance.AddMoney((decimal)PlayerData.Instance.allCoin * (decimal)PlayerData.Instance.Gain);
        }

    }

    /// <summary>隐藏</summary>
    public override void Hide()
    {
        base.Hide();
        // Releasing the render unit here is why Show must call DisPlayRenderIdle again before
        // Update touches it.
        if (mIdleUnitCar != null)
        {
            mIdleUnitCar.ReleaseSourse();
            mIdleUnitCar = null;
        }
        SEHAudioManager.Instance.StopAudio("backgound");
    }


    public void RefreshCost()
    {
        float DisCount = 0;

        // Reads the second '|'-separated field of this car's shop entry as the current price;
        // CarID - 1 must be inside pListShopCar.
        decimal nowPrice = decimal.Parse(PlayerData.Instance.pListShopCar[CarID - 1].Split('|')[1]);

        // The next price is the current one plus about 7 percent, e.g. 100 becomes 107.00000003
        // before rounding.
        decimal TempNextPrice = nowPrice * 0.0700000002980232M + nowPrice;

        // A price below 1, such as 0 for a car never bought, falls back to the first-pay table.
        if(TempNextPrice < 1)
        {
            TempNextPrice = WDShopData.pFirstPay[CarID - 1];
        }

        // Adding 0.5 and truncating rounds a non-negative price half up to a whole number, e.g.
        // 107.00000003 gives 107 and 53.5 gives 54.
        TempNextPrice = decimal.Truncate(TempNextPrice * 1 + 0.5m) / 1;
        TempNextPrice -= TempNextPrice * (decimal)DisCount;
        TempNextPrice = decimal.Truncate(TempNextPrice * 1 + 0.5m) / 1;
        CarCost = TempNextPrice;
        txtCost.text = RCUILogic.Instance.ChangeBigNumToKMB(TempNextPrice);
    }

    IEnumerator TipHide(float time,string Text)
    {
        // Only one tip runs at a time; while TipNum is 1 the call does nothing and the message is
        // dropped.
        if (TipNum == 0)
        {
            TipNum = 1;
            Vector3 TipPos = TipShow.transform.position;
            TipText.text = Text;
            TipShow.gameObject.SetActive(true);
            // Floats the tip 10 units up over the duration. The start position is restored
            // afterwards, so the next tip starts from the same place.
            TipShow.transform.DOMoveY(TipPos.y + 10, time);
            yield return new WaitForSeconds(time);
            TipShow.gameObject.SetActive(false);
            TipShow.transform.position = TipPos;
            TipNum = 0;
        }
    }

    /// <summary>
    /// Shows the double-coin effect for the given number of seconds; callers must start it as a
    /// coroutine.
    /// </summary>
    public IEnumerator DoubleCoin(float time)
    {
        DoubleCoinEffect.SetActive(true);
        yield return new WaitForSeconds(time);
        DoubleCoinEffect.SetActive(false);
        Debug.Log("texiao");
    }
}
