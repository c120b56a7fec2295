/*
 * Shows reward and confirmation popups in four variants chosen by SetData's type: car unlock,
 * level-up with a list of prop items, lucky turntable, and quit confirmation. Rewards arrive as
 * "id:count" pairs joined by '|', plus an optional single extra pair. SetData stores the strings
 * and draws icons, and the collect button parses them again to pay out. PropItem fills one
 * icon-and-count slot; TipPanel creates two of them at load and reuses them for every level-up
 * popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public  class PropItem:MonoBehaviour
{
    private Image PropImg;
    private Text PropText;



    /// <summary>
    /// The sprite path is built from the item id, so id 20005 loads "Image/GetPanel/20005"; both
    /// child objects are forced visible.
    /// </summary>
    public void initProp(int getType, int getNum)
    {
        PropImg = RCUILogic.AddGetComponent<Image>(transform.Find("Bow"));
        PropImg.gameObject.SetActive(true);
        PropText = RCUILogic.AddGetComponent<Text>(transform.Find("Text"));
        PropText.gameObject.SetActive(true);
        PropImg.sprite = RCUILogic.GetSprite("Image/GetPanel/" + getType);
        PropText.text = getNum.ToString();
    }
}

/// <summary>
/// 弹窗面板类(解锁车子，升级，幸运大转盘，退出游戏)
/// </summary>
public class TipPanel : UIBase
{
    //每日任务
    private GameObject PropItem;
    private GameObject PropPos;


    //解锁车子
    private GameObject UnLockCar;
    
   //升级
   
    private GameObject LevelUpGrade;


    //幸运大转盘
    private GameObject LuckyTurnTable;


    private Text CarLevel;
    private Image CarImg;
    private Image PropImg;
    private Text PropText;

    private GameObject BtnList;

    private UIButton LQBtn;
    private UIButton ADLQBtn;

    /// <summary>
    /// 领取奖品内容
    /// </summary>
    string GetStr;
    /// <summary>
    /// 额外领取
    /// </summary>
    string Additional;
    /// <summary>
    /// 奖品类型
    /// </summary>
    int GetType;


    Image LuckyPropImg;

    GameObject QuitGame;
    UIButton QuitBtn;
    UIButton Cancel;



    List<PropItem> propList = new List<PropItem>();

    List<PropItem> propItemList = new List<PropItem>();

    void Awake()
    {


        // The list's first child is kept hidden and used as the template for cloned prop items.
        PropItem = transform.Find("LevelUpGrade/PropList/Image").gameObject;

        PropPos = transform.Find("LevelUpGrade/PropList").gameObject;
        PropItem.SetActive(false);


        UnLockCar = transform.Find("UnLockCar").gameObject;
        LevelUpGrade = transform.Find("LevelUpGrade").gameObject;
        LuckyTurnTable = transform.Find("LuckyTurnTable").gameObject;
        CarLevel = transform.Find("LevelUpGrade/Bg/CarImg/Text").GetComponent<Text>();
        CarImg = transform.Find("UnLockCar/Bg/CarImg").GetComponent<Image>() ;
        PropImg = transform.Find("UnLockCar/Prop").GetComponent<Image>();
        PropText = transform.Find("UnLockCar/Prop/Text").GetComponent<Text>();

        LQBtn= transform.Find("BtnList/Liqu").GetComponent<UIButton>();
        LQBtn.OnBindEventClick(OnButtonClick);

        ADLQBtn = transform.Find("BtnList/ADLiQu").GetComponent<UIButton>();
        ADLQBtn.OnBindEventClick(OnButtonClick);
        BtnList = transform.Find("BtnList").gameObject;


        QuitBtn = transform.Find("QuitGame/QuitBtn").GetComponent<UIButton>();
        QuitBtn.OnBindEventClick(OnButtonClick);

        Cancel = transform.Find("QuitGame/Cancel").GetComponent<UIButton>();
        Cancel.OnBindEventClick(OnButtonClick);

        LuckyPropImg = transform.Find("LuckyTurnTable/Bg/CarImg").GetComponent<Image>();
        QuitGame = transform.Find("QuitGame").gameObject;
        initProp();
    }

    /// <summary>
    /// Builds exactly two slots with placeholder values; SetData hides both and re-enables one per
    /// reward entry.
    /// </summary>
    void initProp()
    {
        propItemList.Clear();
        PropItem prop = null;
        GameObject item = null;
        for (int i = 0; i < 2; i++)
        {
            item = Instantiate(PropItem, PropPos.transform);
            item.name = "Item" + i;
            prop = RCUILogic.AddGetComponent<PropItem>(item.transform);
            prop.initProp(20005, 1);
            propItemList.Add(prop); 
        }
    }


    private void OnButtonClick(GameObject go)
    {
        // Collect button: if an extra pair is present, only its count is paid, as diamonds, and
        // the main reward string is skipped.
        if (go == LQBtn.gameObject)
        {
            if (Additional != null)
            {
                PlayerData.Instance.AddDiamond(int.Parse(Additional.Split(':')[1]));
            }
            else
            {
                // Each "id:count" entry is matched by id, so "20005:3|20004:500" adds 3 diamonds
                // and 500 money; ids not listed are ignored.
                for (int i = 0; i < GetStr.Split('|').Count(); i++)
                {
                    if (GetStr.Split('|')[i].Split(':')[0] == "20006")
                    {
                        MainPanel ma = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
                        if (ma != null)
                        {
                            ma.BtnAddCarSpace();
                        }

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20005")
                    {
                        PlayerData.Instance.AddDiamond(int.Parse(GetStr.Split('|')[i].Split(':')[1]));

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20004")
                    {
                        PlayerData.Instance.AddMoney(int.Parse(GetStr.Split('|')[i].Split(':')[1]));

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20007")
                    {
                        PlayerData.Instance.isFiveIncome = true;

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20008")
                    {
                        PlayerData.Instance.istwoIncome = true;

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20009")
                    {
                        
                        // These two ids scale coin by PlayerData.allCoin instead of reading the
                        // count from the entry.
                        PlayerData.Instance.AddCoin(4800 * (decimal)PlayerData.Instance.allCoin);

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20010")
                    {
                        PlayerData.Instance.AddCoin(28800 * (decimal)PlayerData.Instance.allCoin);

                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20011")
                    {
                        PlayerData.Instance.AddDiamond(10);
                    }
                    else if (GetStr.Split('|')[i].Split(':')[0] == "20012")
                    {
                        PlayerData.Instance.AddDiamond(30);
                    }
                }
            }

            Hide();
        }
        else if (go == ADLQBtn.gameObject)
        {
            // The ad request code depends on the popup type; other types send no request, and the
            // popup closes either way.
            if (GetType==1)
            {
                SystemCaller.Instance.DisplayADNotify("5");
            }
            else if (GetType==2)
            {
                SystemCaller.Instance.DisplayADNotify("4");
            }
            
            Hide();
        }
        else if (go == QuitBtn.gameObject)
        {
            Application.Quit();
        }
        else if (go==Cancel.gameObject)
        {
            Hide();
        }
    }

    /// <summary>
    /// Must run after Show, because Show turns the ad button back on and would undo the hiding done
    /// here for type 3.
    /// </summary>
    public void SetData(int type, string getStr, string additional)
    {
        GetType = type;

        // Slots from the previous popup are hidden first, so a shorter reward list leaves no stale
        // slots visible.
        for (int i = 0; i < propItemList.Count; i++)
        {
            propItemList[i].gameObject.SetActive(false);
        }
        GetStr = getStr;
        // The raw reward string is also kept on PlayerData.
        PlayerData.Instance.GetStr = getStr;
        Additional = additional;

        if (type==1)
        {
            UnLockCar.SetActive(true);
            LevelUpGrade.SetActive(false);
            LuckyTurnTable.SetActive(false);
            QuitGame.SetActive(false);
            SEHAudioManager.Instance.PlayAudio("up", false, true, AudioType.Sound);
        }
        else if (type==2)
        {
            SEHAudioManager.Instance.PlayAudio("huixue", false, true, AudioType.Sound);
            UnLockCar.SetActive(false);
            LevelUpGrade.SetActive(true);
            LuckyTurnTable.SetActive(false);
            QuitGame.SetActive(false);
            // One slot per entry; only two slots exist, so a level-up string should hold at most
            // two entries.
            for (int i = 0; i < getStr.Split('|').Count(); i++)
            {
                propItemList[i].gameObject.SetActive(true);
                propItemList[i].initProp(int.Parse(getStr.Split('|')[i].Split(':')[0]), int.Parse(getStr.Split('|')[i].Split(':')[1]));
            }

            CarLevel.text = PlayerData.Instance.pLevel.ToString();
        }
        else if (type==3)
        {
            UnLockCar.SetActive(false);
            LevelUpGrade.SetActive(false);
            LuckyTurnTable.SetActive(true);
            QuitGame.SetActive(false);
            // The turntable shows the icon of the first entry only.
            LuckyPropImg.sprite = RCUILogic.GetSprite("Image/GetPanel/" +getStr.Split('|')[0].Split(':')[0]);
        } else if(type == 4)
        {
            UnLockCar.SetActive(false);
            LevelUpGrade.SetActive(false);
            LuckyTurnTable.SetActive(false);
            QuitGame.SetActive(true);

        }
        // The unlock image is set from CarMaxLevel for every type, not only type 1.
        CarImg.sprite = RCUILogic.GetSprite("Image/GetPanel/" + PlayerData.Instance.CarMaxLevel);

        // The extra pair shows its icon and count, so "20005:20" shows the 20005 icon with "20".
        if (additional != null)
        {
            PropImg.gameObject.SetActive(true);
            PropText.gameObject.SetActive(true);

            PropImg.sprite = RCUILogic.GetSprite("Image/GetPanel/" + additional.Split(':')[0]);
            PropText.text = additional.Split(':')[1];
        }
        else
        {
            PropImg.gameObject.SetActive(false);
            PropText.gameObject.SetActive(false);
        }
        if (type==3)
        {
            ADLQBtn.gameObject.SetActive(false);
        }
        else
        {
            ADLQBtn.gameObject.SetActive(true);
        }
        // The quit popup hides the whole collect and ad button row and uses its own two buttons
        // instead.
        if (type == 4)
        {
            BtnList.SetActive(false);
        }
        else
        {
            BtnList.SetActive(true);
        }

      }


    public override void Show()
    {
        base.Show();
        // Re-enables the ad button on every opening, which is why SetData must follow Show.
        ADLQBtn.gameObject.SetActive(true);

    }


    public override void Hide()
    {
        base.Hide();
    }
}
