/*
 * Shows a shop car image for a given level, or hides the image when the level is zero or below.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class carItem : UIBase
{
    private Transform mTrans;
    private Text getCoin;
    private int GetCoinNum;
    private Image CarImg;
    public void initItem(int carlevel)
    {
        mTrans = transform;
        // initItem must run before anything else here, since it caches the transform and the
        // image.
        CarImg = mTrans.Find("Car").AddGetComponent<Image>();
        if (carlevel > 0)
        {
            CarImg.gameObject.SetActive(true);
            CarImg.sprite = RCUILogic.GetSprite("Image/ShopPanel/Car/" + carlevel);
        }
        else
        {
            CarImg.gameObject.SetActive(false);
        }
    }
    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
