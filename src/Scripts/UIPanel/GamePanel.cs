/*
 * Drives the in-game HUD and the end-of-run popups for two level modes. Show resets the panels,
 * then either starts the 3-2-1 countdown coroutine or hands off to the guide. Once the countdown
 * ends, Update tracks progress each frame: a percentage toward targetPos in Common levels, or a
 * steadily growing distance in EndLess levels. Callers open the win, lose, endless and revive
 * popups through ShowPanel, which works out the diamond and coin rewards. The button handlers and
 * ad callbacks pay those rewards later and return to the main panel, so ShowPanel must compute a
 * reward before its buttons pay it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

/// <summary>
/// 游戏面板类
/// </summary>
public class GamePanel : UIBase
{
    /// <summary>
    /// Latch so the guide-driven countdown in Update starts only once; it goes from 0 to 1 and is
    /// not reset here.
    /// </summary>
    private int GuidNum;
    //准备Text
    public Text readyText;
    //时间or进度Text
    public Text text;

    public Image fuHuoImage;
    /// <summary>
    /// 游戏是否开始
    /// </summary>
    public bool isGameStart;                                        //游戏开始UI：3 2 1 结束后游戏开始

    /// <summary>
    /// Filled from PlayerManager in GetTargetPos when not assigned.
    /// </summary>
    public CarCharacter m_Character;

    /// <summary>
    /// 获胜面板
    /// </summary>
    GameObject winPanel;
    /// <summary>
    /// 失败面板
    /// </summary>
    GameObject losePanel;
    /// <summary>
    /// 无限模式面板
    /// </summary>
    GameObject endLessPanel;
    /// <summary>
    /// 复活面板
    /// </summary>
    public GameObject resurgencePanel;

    #region 无限模式下
    /// <summary>
    /// 无限模式面板上获得的钻石个数
    /// </summary>
    Text endDiamondText;
    /// <summary>
    /// 无限模式面板上获得的金币个数
    /// </summary>
    Text endCoinText;
    /// <summary>
    /// 无限模式面板上行驶的距离
    /// </summary>
    Text endDistanceTxet;
    /// <summary>
    /// 无限模式面板上"新记录"or"记录"
    /// </summary>
    Text recordText;
    #endregion

    /// <summary>
    /// 胜利面板上新的关卡数
    /// </summary>
    Text winLevelText;
    /// <summary>
    /// 胜利面板上新的钻石数
    /// </summary>
    Text winDiamondText;

    /// <summary>
    /// 复活面板剩余时间
    /// </summary>
    Text timeText;

    UIButton btnFuHuo;
    UIButton btnWinaward;
    UIButton btnWinad;
    UIButton btnLoseReturn;
    UIButton btnELAward;
    UIButton btnELad;

    MainPanel mMainPanel;

    LevelStata mLevelState;

    IEnumerator coroutine;

    /// <summary>
    /// bRecord becomes true once the endless distance passes dRecord, the best distance read from
    /// PlayerData in Show; ShowPanel then stores the new record.
    /// </summary>
    bool bRecord;
    float dRecord;

    /// <summary>
    /// Progress value shared by every stage: a percent in Common levels and metres in EndLess
    /// levels, and also the input for endless rewards.
    /// </summary>
    public float numText;

    /// <summary>
    /// Set by ShowPanel and paid out by the award buttons or doubled by ADDoubleAwardCallBack; coin
    /// stays 0 after a win.
    /// </summary>
    int diamond;
    decimal coin;

    /// <summary>
    /// allDistance is the straight-line span from targetPos to a fixed point and serves as the 100%
    /// denominator.
    /// </summary>
    float distance;
    float allDistance;

    Vector3 targetPos;

    private void Start()
    {
        // Lookups use child paths under this panel; if a child is renamed, Find returns null and
        // the following call throws.
        resurgencePanel = transform.Find("ResurgencePanel").gameObject;
        btnFuHuo = transform.Find("ResurgencePanel/BtnFuHuo").GetComponent<UIButton>();
        btnFuHuo.OnBindEventClick(ButtonClick);
        timeText = transform.Find("ResurgencePanel/TimeText").GetComponent<Text>();



        winPanel = transform.Find("WinPanel").gameObject;
        btnWinaward = transform.Find("WinPanel/BtnAward").GetComponent<UIButton>();
        btnWinaward.OnBindEventClick(ButtonClick);
        btnWinad = transform.Find("WinPanel/BtnAD").GetComponent<UIButton>();
        btnWinad.OnBindEventClick(ButtonClick);
        winLevelText = transform.Find("WinPanel/LevelText").GetComponent<Text>();
        winDiamondText = transform.Find("WinPanel/DiamondText").GetComponent<Text>();


        losePanel = transform.Find("LosePanel").gameObject;
        btnLoseReturn = transform.Find("LosePanel/BtnReturn").GetComponent<UIButton>();
        btnLoseReturn.OnBindEventClick(ButtonClick);

        endLessPanel = transform.Find("EndLessPanel").gameObject;
        btnELAward = transform.Find("EndLessPanel/BtnAward").GetComponent<UIButton>();
        btnELAward.OnBindEventClick(ButtonClick);
        btnELad = transform.Find("EndLessPanel/BtnAD").GetComponent<UIButton>();
        btnELad.OnBindEventClick(ButtonClick);
        endDiamondText = transform.Find("EndLessPanel/DiamondText").GetComponent<Text>();
        endCoinText = transform.Find("EndLessPanel/CoinText").GetComponent<Text>();
        endDistanceTxet = transform.Find("EndLessPanel/DistanceText").GetComponent<Text>();
        recordText = transform.Find("EndLessPanel/RecordText").GetComponent<Text>();


        // The main panel is fetched once here and reshown by every button that leaves the game.
        mMainPanel = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
    }

    void ButtonClick(GameObject go)
    {

        // All six buttons share this handler; the clicked object is matched against each cached
        // button.
        if (go == btnWinaward.gameObject)
        {
            //获得钻石给玩家
            PlayerData.Instance.AddDiamond(diamond);

            //回收所有的游戏道具 场景中游戏道具的父物体 手动回收动态生成的游戏道具 设置道具数量为0
            ObjectPool.GetInstance().RecycleAllObj();

            // AddLevel runs after the diamonds are granted and caps the level at 40.
            AddLevel();

            //进入主面板 显示钻石值 切换背景
            mMainPanel.Show();
            Hide();
        }
        else if (go == btnWinad.gameObject)
        {
            //这里调AD接收奖励
            SystemCaller.Instance.DisplayADNotify("8");
        }
        else if (go == btnLoseReturn.gameObject)
        {
            // The lose path grants nothing; it only recycles pooled objects and returns to the
            // main panel.
            ObjectPool.GetInstance().RecycleAllObj();

            //进行面板跳转 隐藏游戏面板显示主面板
            mMainPanel.Show();
            Hide();

        }
        else if (go == btnELAward.gameObject)
        {
            //获得钻石给玩家
            PlayerData.Instance.AddDiamond(diamond);

            //获得金币给玩家
            PlayerData.Instance.AddCoin(coin);

            //回收所有的游戏道具 场景中游戏道具的父物体 手动回收动态生成的游戏道具 设置道具数量为0
            ObjectPool.GetInstance().RecycleAllObj();

            //进入主面板 显示钻石值 切换背景
            mMainPanel.Show();
            Hide();
        }
        else if (go == btnELad.gameObject)
        {
            // Only requests the ad; no reward is granted in this handler.
            SystemCaller.Instance.DisplayADNotify("8");
        }
        else if (go == btnFuHuo.gameObject)
        {
            // Revive also starts with an ad request; the character is revived only when
            // ADResurgenceCallBack runs.
            SystemCaller.Instance.DisplayADNotify("7");
        }
    }

    public override void Show()
    {
        base.Show();

        // The player is started before the countdown, but the car stays still until StartGame sets
        // isMove.
        PlayerManager.Instance.StartPlayer();

        // The null checks cover a Show call that arrives before Start has cached these panels.
        if (winPanel != null)
        {
            winPanel.SetActive(false);
        }

        if (losePanel != null)
        {
            losePanel.SetActive(false);
        }

        if (endLessPanel != null)
        {
            endLessPanel.SetActive(false);
        }

        // The level mode is read once per Show and selects Update's branch for the whole run.
        mLevelState = LevelSystem.Instance.pLstata;

        if (mLevelState == LevelStata.Common)
        {
            text.text = "0%";
        }
        else
        {
            // Endless runs reset distance and record tracking here; Common runs reset numText in
            // GetTargetPos instead.
            text.text = "0M";

            dRecord = PlayerData.Instance.DisRecord;
            bRecord = false;
            numText = 0f;
        }

        // During guide step 2 no countdown starts here; the guide panel takes over, and once the
        // step becomes 3, Update starts StartGame.
        if (!PlayerData.Instance.IsGuid && PlayerData.Instance.GuidStep == 2)
        {
            GuidePanel panel = UIManage.Instance.GetPanel("GuidePanel") as GuidePanel;
            panel.ShowGameGuide();
        }
        else
        {
            StartCoroutine(StartGame());
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

    //准备倒计时
    public IEnumerator StartGame()
    {
        // Each of the three beats lasts 0.7 s: the digit pops to 1.5x scale and DOTween shrinks it
        // back to 1 during the wait, so the countdown takes about 2.1 s.
        float timer = 0.7f;

        readyText.text = "3";
        SEHAudioManager.Instance.PlayAudio("Start01", false, true, AudioType.Sound);
        readyText.transform.localScale = Vector3.one * 1.5f;
        readyText.transform.DOScale(Vector3.one, timer);
        yield return new WaitForSeconds(timer);

        readyText.text = "2";
        SEHAudioManager.Instance.PlayAudio("Start01", false, true, AudioType.Sound);
        readyText.transform.localScale = Vector3.one * 1.5f;
        readyText.transform.DOScale(Vector3.one, timer);
        yield return new WaitForSeconds(timer);

        readyText.text = "1";
        SEHAudioManager.Instance.PlayAudio("Start01", false, true, AudioType.Sound);
        readyText.transform.localScale = Vector3.one * 1.5f;
        readyText.transform.DOScale(Vector3.one, timer);
        yield return new WaitForSeconds(timer);

        readyText.text = string.Empty;

        //倒计时结束 车子开始行驶 游戏开始
        PlayerManager.Instance.p_CarCharacter.isMove = true;
        // Movement and the engine loop start together, and isGameStart enables the per-frame HUD
        // updates in Update.
        SEHAudioManager.Instance.PlayAudio("Car01", true, true, AudioType.Sound);
        isGameStart = true;
    }

    private void Update()
    {
        if (isGameStart)
        {
            switch (mLevelState)
            {
                case LevelStata.Common:

                    // Reaching 100 ends Common tracking: the final percent is shown and
                    // isGameStart goes false, which also skips the guide check below for this
                    // frame.
                    if (numText >= 100f)
                    {
                        //关卡胜利
                        text.text = numText + "%";

                        isGameStart = false;
                        return;
                    }
                    else if (numText <= 99f)
                    {
                        ShowDistanceText();
                    }

                    break;

                case LevelStata.EndLess:

                    // Distance grows at 30 metres per second regardless of the car; after 10 s
                    // numText is 300 and shows "300M".
                    numText += 30f * Time.deltaTime;

                    if (numText < 1000)
                    {
                        text.text = numText.ToString("f0") + "M";
                    }
                    else if (numText >= 1000)
                    {
                        // From 1000 on the unit switches to kilometres, so 1234.5 shows "1.23KM".
                        text.text = (numText / 1000f).ToString("f2") + "KM";
                    }

                    // Compared every frame against the record loaded in Show; once set, bRecord
                    // stays true for the run.
                    if (!bRecord && numText > dRecord)
                    {
                        bRecord = true;
                    }


                    break;

                default:
                    break;
            }
        }

        // This check runs whenever the guide is at step 3, independent of isGameStart.
        if (PlayerData.Instance.GuidStep == 3 && GuidNum == 0)
        {
            GuidNum = 1;
            StartCoroutine(StartGame());
        }
    }

    /// <summary>
    /// Must run before progress is shown, because ShowDistanceText divides by allDistance; it also
    /// resets numText to 0.
    /// </summary>
    public void GetTargetPos(Vector3 tPos)
    {
        if (m_Character == null)
        {
            m_Character = PlayerManager.Instance.p_CarCharacter;
        }

        numText = 0;
        targetPos = tPos;
        allDistance = Vector3.Distance(targetPos, new Vector3(5.7f, 0, -6.9f));
    }

    /// <summary>
    /// 展示面板布局
    /// </summary>
    /// <param name="str"></param>
    public void ShowPanel(string str, bool isShow)
    {
        switch (str)
        {
            case "WinPanel":
                {
                    winPanel.SetActive(isShow);

                    if (isShow)
                    {
                        // A win pays two diamonds per level, so level 7 gives 14, and no coin.
                        diamond = PlayerData.Instance.levelNum * 2;
                        coin = 0;

                        winLevelText.text = PlayerData.Instance.levelNum.ToString();
                        winDiamondText.text = "X " + diamond.ToString();
                    }

                }
                break;
            case "LosePanel":
                losePanel.SetActive(isShow);

                if (isShow)
                {
                    SEHAudioManager.Instance.PlayAudio("Lose", false, true, AudioType.Sound);
                }

                break;
            case "EndLessPanel":
                {
                    endLessPanel.SetActive(isShow);

                    if (isShow)
                    {
                        // One diamond per 500 metres, truncated, so 1250 gives 2. Coin is a tenth
                        // of the distance times the CarData.CarCoin entry at the player's
                        // CarMaxLevel.
                        diamond = (int)(numText / 500);
                        coin = (decimal)(numText * 0.1f) * CarData.CarCoin[PlayerData.Instance.CarMaxLevel];

                        endDiamondText.text = diamond.ToString();
                        endCoinText.text = coin.ToString();
                        // Copies the HUD string so the popup shows the same formatted distance.
                        endDistanceTxet.text = text.text;
                        SEHAudioManager.Instance.PlayAudio("Lose", false, true, AudioType.Sound);
                    }

                    // Runs whether the popup is shown or hidden; with bRecord true, the current
                    // numText is stored as DisRecord.
                    if (bRecord)
                    {
                        recordText.text = "新记录";
                        PlayerData.Instance.DisRecord = numText;
                    }
                    else
                    {
                        recordText.text = "记录";
                    }
                }
                break;

            case "ResurgencePanel":
                {
                    resurgencePanel.SetActive(isShow);

                    if (isShow)
                    {
                        // Starts the five-second revive countdown, which ADResurgenceCallBack
                        // cancels.
                        StartCoroutine(ResurgenceTime());
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 广告复活后回调
    /// </summary>
    public void ADResurgenceCallBack()
    {
        // Stopping every coroutine cancels ResurgenceTime before it can open the lose panel, along
        // with any countdown still running.
        StopAllCoroutines();

        m_Character.Resurgence();

        // Refreshes the percentage from the revived car's position before the new countdown; this
        // relies on targetPos and allDistance from GetTargetPos.
        ShowDistanceText();

        resurgencePanel.SetActive(false);

        StartCoroutine(StartGame());
    }

    /// <summary>
    /// 广告加倍 回调
    /// </summary>
    public void ADDoubleAwardCallBack()
    {
        // A Common win also advances the level here, because the normal award button is not
        // pressed on this path.
        if (mLevelState == LevelStata.Common)
        {
            AddLevel();
        }
        PlayerData.Instance.AddDiamond(diamond * 2);
        // Coin is 0 after a win, so only endless runs gain coin from doubling.
        PlayerData.Instance.AddCoin(coin * 2);

        ObjectPool.GetInstance().RecycleAllObj();

        //进入主面板 显示钻石值 切换背景
        mMainPanel.Show();

        Hide();
    }

    IEnumerator ResurgenceTime()
    {
        float rTime = 5;

        yield return new WaitForEndOfFrame();

        while (rTime > 0)
        {
            rTime -= Time.deltaTime;

            // The fill runs from 1 to 0 over five seconds and the label rounds, so 3.6 s left
            // shows "4".
            fuHuoImage.fillAmount = rTime / 5;
            timeText.text = rTime.ToString("f0");
            yield return new WaitForEndOfFrame();

            // Checked after the frame wait; once time runs out, the revive popup closes, the lose
            // popup opens and the loop ends.
            if (rTime <= 0)
            {
                ShowPanel("ResurgencePanel", false);
                ShowPanel("LosePanel", true);
            }
        }
    }

    //显示距离
    public void ShowDistanceText()
    {
        distance = Vector3.Distance(targetPos, m_Character.transform.position);
        // Percent of the route covered, truncated: with allDistance 50 and 20 left, 100 - (int)40
        // gives 60, shown as "60%".
        numText = 100 - (int)(distance / allDistance * 100);
        text.text = numText.ToString("f0") + "%";
    }

    public void AddLevel()
    {
        // The level stops increasing at 40.
        if (PlayerData.Instance.levelNum < 40)
        {
            PlayerData.Instance.levelNum++;
        }
    }
}
