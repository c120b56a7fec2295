/*
 * Builds one shop row for a discount or buffer upgrade level and shows whether that level is
 * owned, buyable or locked. InitItem must run first: it caches the child widgets, binds the coin
 * button and fills the icon, level, title and info from the WDShopData arrays. RefreshUI compares
 * the player's current level of that kind with this row's level and shows exactly one of the buy
 * button, lock image or unlock image. A coin-button click reports the kind, the level and the
 * price from the last refresh through OnItemBuy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WDPropItem : MonoBehaviour
{
    /// <summary>
    /// Row state: UnLock means already owned, Buy means the next level to purchase, and Lock means
    /// a later level.
    /// </summary>
    public enum EPropBuyType
    {
        Buy,
        Lock,
        UnLock
    }

    public enum EPropType
    {
        DisCount,
        Buffer
    }

    /// <summary>
    /// Signature of the buy callback, which receives this row's kind, its 1-based level and the
    /// coin price.
    /// </summary>
    public delegate void ItemDelegate(EPropType buyType, int lvlId, decimal costVal);

    private EPropType mEPropType;
    private EPropBuyType mEPropBuyType;

    private Transform mTrans;
    private Image mImgIcon;

    private Image mImgLock;
    private Image mImgUnLock;

    private UIButton mBtnCoin;

    private Text mTxtTitle;
    private Text mTxtInfo;
    private Text mTxtCoin;
    private Text mTxtLvl;
    private int mLvlId;

    public ItemDelegate OnItemBuy;
    /// <summary>
    /// Price is set only when the row is in the Buy state. Otherwise it keeps its earlier value.
    /// </summary>
    private decimal mCoinVal;

    public EPropBuyType pEPropBuyType
    {
        get 
        {
            return mEPropBuyType;
        }
    }

    /// <summary>
    /// The lvlId argument is 1-based, so it indexes each WDShopData table at lvlId - 1. A type
    /// value matching neither case leaves mEPropType at its default, DisCount, with no icon or text
    /// set.
    /// </summary>
    public void InitItem(int type, int lvlId)
    {
        mTrans = transform;
        mLvlId = lvlId;

        mImgIcon = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgIcon"));
        mTxtLvl = RCUILogic.AddGetComponent<Text>(mTrans.Find("ImgIcon/TxtLvl"));
        mTxtTitle = RCUILogic.AddGetComponent<Text>(mTrans.Find("TxtTitle"));
        mTxtInfo = RCUILogic.AddGetComponent<Text>(mTrans.Find("TxtTitle/TxtInfo"));

        mImgLock = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgLock"));
        mImgUnLock = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgUnLock"));

        mBtnCoin = RCUILogic.AddGetComponent<UIButton>(mTrans.Find("BtnCoin"));
        // The same handler serves this button for the life of the row. It reads the row's state
        // each time it is clicked.
        mBtnCoin.OnBindEventClick(ButtonClick);
        mTxtCoin = RCUILogic.AddGetComponent<Text>(mTrans.Find("BtnCoin/TxtNum"));

        switch (type)
        {
            case (int)EPropType.DisCount:
                mEPropType = EPropType.DisCount;
                mImgIcon.sprite = RCUILogic.GetSprite("Image/ShopPanel/Prop/cp");
                // The level label shows the stored fraction multiplied by 100 with a percent sign.
                mTxtLvl.text = WDShopData.pDisCount[mLvlId-1] * 100 + "%";
                mTxtTitle.text = WDShopData.pDisCountName[mLvlId - 1];
                mTxtInfo.text = WDShopData.pDisCountInfo[mLvlId - 1];
                break;
            case (int)EPropType.Buffer:
                mEPropType = EPropType.Buffer;
                mImgIcon.sprite = RCUILogic.GetSprite("Image/ShopPanel/Prop/js");
                mTxtLvl.text = WDShopData.pBuffer[mLvlId - 1] * 100 + "%";
                mTxtTitle.text = WDShopData.pBufferName[mLvlId - 1];
                mTxtInfo.text = WDShopData.pBufferInfo[mLvlId - 1];
                break;
        }
    }

    public void RefreshUI()
    {
        SetBuyStatue();
    }

    /// <summary>
    /// Example: if the player's discount level is 2, rows 1 and 2 show the unlock image, row 3
    /// shows the buy button with pDisCountPay[2], and rows 4 and up show the lock image.
    /// </summary>
    private void SetBuyStatue()
    {
        switch (mEPropType)
        {
            case EPropType.DisCount:
                int iDisCountLvl = RCUILogic.Instance.GetCurDisCountLvl();
                if (iDisCountLvl >= mLvlId)
                {
                    mEPropBuyType = EPropBuyType.UnLock;
                }
                else if (iDisCountLvl + 1 == mLvlId)
                {
                    mEPropBuyType = EPropBuyType.Buy;
                    mCoinVal = WDShopData.pDisCountPay[mLvlId - 1];
                    mTxtCoin.text = RCUILogic.Instance.ChangeBigNumToKMB(mCoinVal);
                }
                else
                {
                    mEPropBuyType = EPropBuyType.Lock;
                }
                break;
            case EPropType.Buffer:
                int iBufferLvl = RCUILogic.Instance.GetCurBufferLvl();
                if (iBufferLvl >= mLvlId)
                {
                    mEPropBuyType = EPropBuyType.UnLock;
                }
                else if (iBufferLvl + 1 == mLvlId)
                {
                    mEPropBuyType = EPropBuyType.Buy;
                    mCoinVal = WDShopData.pBufferPay[mLvlId - 1];
                    mTxtCoin.text = RCUILogic.Instance.ChangeBigNumToKMB(mCoinVal);
                }
                else
                {
                    mEPropBuyType = EPropBuyType.Lock;
                }
                break;
        }
        // Everything is hidden first, so only the widget for the new state stays visible after the
        // switch.
        mBtnCoin.gameObject.SetActive(false);
        mImgLock.gameObject.SetActive(false);
        mImgUnLock.gameObject.SetActive(false);
        switch (mEPropBuyType)
        {
            case EPropBuyType.Buy:
                mBtnCoin.gameObject.SetActive(true);
                break;
            case EPropBuyType.Lock:
                mImgLock.gameObject.SetActive(true);
                break;
            case EPropBuyType.UnLock:
                mImgUnLock.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// With no subscriber, clicks do nothing. The price sent is the one stored by the last
    /// RefreshUI.
    /// </summary>
    private void ButtonClick(GameObject go)
    {
        if (OnItemBuy != null)
        {
            OnItemBuy(mEPropType, mLvlId, mCoinVal);
        }
    }
}
