/*
 * Builds the shop screen once in Init by cloning two template rows: one car row for each entry of
 * WDShopData.pLevel, then one prop row for each discount level and each income-bonus level. Each
 * row reports a purchase through its OnItemBuy callback. The panel then checks coins or diamonds
 * and asks the main panel to add the car before charging, and a refused purchase returns before
 * anything is charged or refreshed. An ad purchase only stores the car id, and NotifyCarBuy later
 * adds that stored car. Show refreshes every row so it reflects current player data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>商店界面: 车辆行与折扣/收益加成行由模板生成</summary>
public class WDShopPanel : UIBase
{
    private UIButton mBtnClose;
    private List<WDShopItem> mListCar = new List<WDShopItem>();
    private List<WDPropItem> mListProp = new List<WDPropItem>();
    private int mAdCarId;

    public override void Init()
    {
        base.Init();
        mBtnClose = RCUILogic.AddGetComponent<UIButton>(transform.Find("BtnClose"));
        mBtnClose.OnBindEventClick(go => Hide());

        GameObject carTemp = transform.Find("CarList/CarItem").gameObject;
        for (int i = 0; i < WDShopData.pLevel.Length; i++)
        {
            // Rows are named from the level value, so a level of 5 gives a row named Car5.
            WDShopItem item = RCUILogic.AddGetComponent<WDShopItem>(NewRow(carTemp, "Car" + WDShopData.pLevel[i]));
            item.InitItem(WDShopData.pLevel[i]);
            item.OnItemBuy = OnCarBuy;
            mListCar.Add(item);
        }

        GameObject propTemp = transform.Find("PropList/PropItem").gameObject;
        AddProps(propTemp, WDPropItem.EPropType.DisCount, WDShopData.pDisCount.Length);
        AddProps(propTemp, WDPropItem.EPropType.Buffer, WDShopData.pBuffer.Length);
    }

    void AddProps(GameObject temp, WDPropItem.EPropType type, int count)
    {
        // Prop levels count from 1, so the rows are named DisCount1 to DisCountN and Buffer1 to
        // BufferN. OnCarBuy reads discount level 0 as no discount.
        for (int i = 1; i <= count; i++)
        {
            WDPropItem item = RCUILogic.AddGetComponent<WDPropItem>(NewRow(temp, type.ToString() + i));
            item.InitItem((int)type, i);
            item.OnItemBuy = OnPropBuy;
            mListProp.Add(item);
        }
    }

    Transform NewRow(GameObject temp, string name)
    {
        // The clone shares the template's parent and is activated explicitly, so the template
        // itself can stay hidden.
        GameObject go = Instantiate(temp, temp.transform.parent);
        go.name = name;
        go.SetActive(true);
        return go.transform;
    }

    public override void Show()
    {
        base.Show();
        RefreshUI();
    }

    void RefreshUI()
    {
        for (int i = 0; i < mListCar.Count; i++)
        {
            mListCar[i].RefreshUI();
        }
        for (int i = 0; i < mListProp.Count; i++)
        {
            mListProp[i].RefreshUI();
        }
    }

    void OnCarBuy(int itemID, WDShopItem.EBuyType buyType, decimal costVal)
    {
        MainPanel mainPanel = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
        switch (buyType)
        {
            case WDShopItem.EBuyType.Coin:
                float disCount = 0;
                if (RCUILogic.Instance.GetCurDisCountLvl() != 0)
                {
                    disCount = RCUILogic.Instance.GetDisCountVal();
                }
                // The discounted price is rounded half up: 995 coins at a 0.1 discount gives 895.5
                // + 0.5, truncated to 896, and 999 coins gives 899.1 + 0.5, truncated to 899.
                decimal cost = decimal.Truncate(costVal - costVal * (decimal)disCount + 0.5m);
                // Affordability is checked first, and BtnAddCar is only tried when the player can
                // pay. If BtnAddCar refuses, nothing is charged.
                if (!PlayerData.Instance.EnoughMoney(cost) || !mainPanel.BtnAddCar(itemID))
                {
                    return;
                }
                PlayerData.Instance.ReductMoney(cost);
                // This records the price before the discount, not the amount actually charged.
                PlayerData.Instance.SetShopCarCostVal(itemID, costVal);
                break;
            case WDShopItem.EBuyType.Diamond:
                if (!PlayerData.Instance.IsEnoughDiamond((int)costVal) || !mainPanel.BtnAddCar(itemID))
                {
                    return;
                }
                PlayerData.Instance.AddDiamond(-costVal);
                break;
            case WDShopItem.EBuyType.Ad:
                //广告看完后由 NotifyCarBuy 发车
                mAdCarId = itemID;
                return;
            default:
                return;
        }
        mainPanel.SmallerCardAction();
        RefreshUI();
    }

    //广告回调(UICommunicator)
    public void NotifyCarBuy()
    {
        MainPanel mainPanel = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
        if (mainPanel.BtnAddCar(mAdCarId))
        {
            mainPanel.SmallerCardAction();
        }
        // The rows are refreshed even when the car could not be added.
        RefreshUI();
    }

    void OnPropBuy(WDPropItem.EPropType buyType, int lvlId, decimal costVal)
    {
        if (!PlayerData.Instance.EnoughMoney(costVal))
        {
            return;
        }
        PlayerData.Instance.ReductMoney(costVal);
        if (buyType == WDPropItem.EPropType.DisCount)
        {
            // Buying replaces the current level outright with lvlId rather than adding to it.
            PlayerData.Instance.DisCountLvl = lvlId;
            RCUILogic.Instance.RefreshCurDisCountLvl();
        }
        else
        {
            PlayerData.Instance.BufferLvl = lvlId;
            RCUILogic.Instance.RefreshCurBufferLvl();
            //加速(2倍/5倍)期间由 LoadGame 计算 Gain
            if (!PlayerData.Instance.isFiveIncome && !PlayerData.Instance.istwoIncome)
            {
                // For example, a buffer value of 0.25 gives a Gain of 1.25.
                PlayerData.Instance.Gain = 1 + RCUILogic.Instance.GetBufferVal();
            }
        }
        PlayerData.Instance.Save();
        RefreshUI();
    }
}
