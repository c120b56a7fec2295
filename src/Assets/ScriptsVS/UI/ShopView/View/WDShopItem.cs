/*
 * Drives one car row in the shop. It works out from the player's highest car level whether the car
 * is locked or bought with coins, diamonds or an ad, then shows the matching button and price.
 * InitItem caches the widgets and loads the car and mask sprites by id. RefreshUI then has to run
 * SetBuyStatue before DisplayBtnType and RefreshCost, because both read the state it writes. A
 * click on any of the three buttons goes to one handler, which reports a price chosen by that
 * state through OnItemBuy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WDShopItem : MonoBehaviour
{
    public enum EBuyType
    {
        Lock,
        Coin,
        Diamond,
        Ad
    }

    /// <summary>
    /// Callback signature: car level, payment kind and amount. For Ad the amount is 0.
    /// </summary>
    public delegate void ItemDelegate(int itemID, EBuyType buyType, decimal costVal);

    private EBuyType mEBuyType;

    private Transform mTrans;
    private Image mImgCar;
	private Image mImgCarMask;

    private Image mImgLock;

    private UIButton mBtnCoin;
    private UIButton mBtnDiamond;
    private UIButton mBtnAd;

    private Text mTxtLvl;
    private Text mTxtCoin;
    private Text mTxtDiamond;
    private Text mTxtDisCount;

    private int mLvlId;

    public ItemDelegate OnItemBuy;
    private decimal mCoinVal;
    private int mDiamondVal;

    public int pLvlId
    {
        get
        {
            return mLvlId;
        }
    }

    /// <summary>
    /// The id is the 1-based car level. It names the sprite resources and indexes the shop tables
    /// as id - 1.
    /// </summary>
    public void InitItem(int id)
    {
        mTrans = transform;

        mImgCar = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgCar"));
        mImgCar.sprite = RCUILogic.GetSprite("Image/ShopPanel/Car/" + id);
		mImgCarMask = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgCar/ImgCarMask"));
		mImgCarMask.sprite = RCUILogic.GetSprite("Image/ShopPanel/CarMask/" + id);
        mBtnCoin = RCUILogic.AddGetComponent<UIButton>(mTrans.Find("BtnCoin"));
        mBtnCoin.OnBindEventClick(ButtonClick);
        mBtnDiamond = RCUILogic.AddGetComponent<UIButton>(mTrans.Find("BtnDiamond"));
        mBtnDiamond.OnBindEventClick(ButtonClick);
        mBtnAd = RCUILogic.AddGetComponent<UIButton>(mTrans.Find("BtnAd"));
        mBtnAd.OnBindEventClick(ButtonClick);

        mImgLock = RCUILogic.AddGetComponent<Image>(mTrans.Find("ImgLock"));

        mTxtLvl = RCUILogic.AddGetComponent<Text>(mTrans.Find("TxtLvl"));
        mTxtLvl.text = id.ToString();
        mTxtDisCount = RCUILogic.AddGetComponent<Text>(mTrans.Find("ImgDisCount/TxtDisCount"));
        mTxtCoin = RCUILogic.AddGetComponent<Text>(mTrans.Find("BtnCoin/TxtNum"));
        mTxtDiamond = RCUILogic.AddGetComponent<Text>(mTrans.Find("BtnDiamond/TxtNum"));

        mLvlId = id;
    }

    public void RefreshUI()
    {
        SetBuyStatue();
        DisplayBtnType();
        RefreshCost();
    }

    /// <summary>
    /// The highest car level is capped at the table length. Example with a cap of 10: levels 9 and
    /// 10 are locked, 7 and 8 cost diamonds, 5 is an ad, and 1–4 and 6 cost coins. With a cap of 6,
    /// level 1 is max - 5 but below 8, so it stays on coins. At a cap of 5 or less, only level 1 is
    /// buyable.
    /// </summary>
    private void SetBuyStatue()
    {
        int iMaxCarLvl = PlayerData.Instance.CarMaxLevel;

        if(iMaxCarLvl >= WDShopData.pLevel.Length)
        {
            iMaxCarLvl = WDShopData.pLevel.Length;
        }

        if (iMaxCarLvl <= 5)
        {
            if (mLvlId == 1)
            {
                mEBuyType = EBuyType.Coin;
            }
            else
            {
                mEBuyType = EBuyType.Lock;
            }
        }
        else
        {
            if(mLvlId > iMaxCarLvl - 2)
            {
                mEBuyType = EBuyType.Lock;
            }
            else if(mLvlId <= iMaxCarLvl - 2 && mLvlId >= iMaxCarLvl - 3)
            {
                mEBuyType = EBuyType.Diamond;
            }
            else if(mLvlId == iMaxCarLvl - 5)
            {
                if (iMaxCarLvl >= 8)
                {
                    mEBuyType = EBuyType.Ad;
                }
                else
                {
                    mEBuyType = EBuyType.Coin;
                }
            }
            else
            {
                mEBuyType = EBuyType.Coin;
            }
        }
    }

    /// <summary>
    /// The mask over the car image appears only for locked rows. All other states show exactly one
    /// buy button.
    /// </summary>
    private void DisplayBtnType()
    {
        mBtnCoin.gameObject.SetActive(false);
        mBtnDiamond.gameObject.SetActive(false);
        mBtnAd.gameObject.SetActive(false);
        mImgLock.gameObject.SetActive(false);
		mImgCarMask.gameObject.SetActive(false);

        switch (mEBuyType)
        {
			case EBuyType.Lock:
				mImgCarMask.gameObject.SetActive(true);
                mImgLock.gameObject.SetActive(true);
                break;
            case EBuyType.Coin:
                mBtnCoin.gameObject.SetActive(true);
                break;
            case EBuyType.Diamond:
                mBtnDiamond.gameObject.SetActive(true);
                break;
            case EBuyType.Ad:
                mBtnAd.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// This method is public and can be called on its own to reprice. It uses the state from the
    /// last SetBuyStatue.
    /// </summary>
    public void RefreshCost()
    {
        // The discount badge is the parent of the discount text. It stays hidden unless a nonzero
        // discount level applies to a coin price.
        mTxtDisCount.transform.parent.gameObject.SetActive(false);
        switch (mEBuyType)
        {
            case EBuyType.Coin:
                float tmpDis = 0;
                if(RCUILogic.Instance.GetCurDisCountLvl() != 0)
                {
                    mTxtDisCount.text = RCUILogic.Instance.GetDisCountStr();
                    tmpDis = RCUILogic.Instance.GetDisCountVal();
                    mTxtDisCount.transform.parent.gameObject.SetActive(true);
                }
                
                // The base amount is the second '|' separated field of this car's entry in
                // pListShopCar. decimal.Parse throws if that field is not a number.
                decimal tmpCarEarn = decimal.Parse((PlayerData.Instance.pListShopCar[mLvlId - 1]).Split('|')[1]);
                // Example: an amount of 200 gives 214.0000000059…, which rounds to 214.
                decimal tmpCarCost = tmpCarEarn * 0.0700000002980232m + tmpCarEarn;
                if(tmpCarCost < 1)
                {
                    tmpCarCost = WDShopData.pFirstPay[mLvlId - 1];
                }
                // Truncating after adding 0.5 rounds half up to a whole number; the 1m factors
                // leave the value unchanged. The undiscounted rounded price is kept in mCoinVal.
                tmpCarCost = (decimal.Truncate(tmpCarCost*1m+0.5m))/1m;
                mCoinVal = tmpCarCost;
                // Example: 214 with a 0.1 discount gives 192.6, which is shown as 193. The click
                // still reports 214.
                tmpCarCost = tmpCarCost - tmpCarCost * (decimal)tmpDis;
                tmpCarCost = (decimal.Truncate(tmpCarCost*1m+0.5m))/1m;
                mTxtCoin.text = RCUILogic.Instance.ChangeBigNumToKMB(tmpCarCost);
                break;
            case EBuyType.Diamond:
                mDiamondVal = WDShopData.pDiamond[mLvlId - 1];
                mTxtDiamond.text = mDiamondVal.ToString();
                break;
        }
    }

    /// <summary>
    /// The default branch covers Ad, and Lock too, although a locked row has all its buttons
    /// hidden. It shows the ad notice and then reports a cost of 0.
    /// </summary>
    private void ButtonClick(GameObject go)
    {
        if (OnItemBuy != null)
        {
            switch (mEBuyType)
            {
                case EBuyType.Coin:
                    OnItemBuy(mLvlId, mEBuyType, mCoinVal);
                    break;
                case EBuyType.Diamond:
                    OnItemBuy(mLvlId, mEBuyType, mDiamondVal);
                    break;
                default:
                    SystemCaller.Instance.DisplayADNotify("6");
                    OnItemBuy(mLvlId, mEBuyType, 0);
                    break;
            }
        }
    }
}
