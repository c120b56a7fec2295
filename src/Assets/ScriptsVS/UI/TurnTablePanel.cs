/*
 * Spinning prize wheel panel. A spin starts from a paid diamond click and stops on a randomly
 * chosen prize. Update calls Turn each frame: it spins the pointer at constant speed for
 * maxRotateTime seconds, then CalcuSlowSpeed picks the prize and the deceleration needed to stop
 * on it. When the speed crosses zero, Award shows the prize tip. All button clicks are ignored
 * while the wheel spins.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TurnTablePanel : UIBase
{
	GameObject goTurnTableDes;
	UIButton btnClose;
	UIButton btnInfo;
	UIButton btnBuy;
	UIButton btnFree;
	Text txtFree;

	UIButton btnTurn;
	int costNum;

	Transform tranPoint;

	void Awake()
	{
		goTurnTableDes = transform.Find("Info").gameObject;
		goTurnTableDes.AddComponent<TurnTableDes>();
		goTurnTableDes.SetActive(false);

		tranPoint = transform.Find("TurnTable/imgPoint");

		btnClose = transform.Find("FunBtn/btnClose").GetComponent<UIButton>();
		btnClose.OnBindEventClick(OnButtonClick);
		btnInfo = transform.Find("FunBtn/btnInfo").GetComponent<UIButton>();
		btnInfo.OnBindEventClick(OnButtonClick);
		btnBuy = transform.Find("FunBtn/btnBuy").GetComponent<UIButton>();
		btnBuy.OnBindEventClick(OnButtonClick);
        // The diamond cost is read from the buy button's label in the prefab. int.Parse throws if
        // that label is not an integer.
        costNum = int.Parse(btnBuy.transform.Find("txtCostNum").GetComponent<Text>().text);
		btnFree = transform.Find("FunBtn/btnFree").GetComponent<UIButton>();
		btnFree.OnBindEventClick(OnButtonClick);
		btnTurn = transform.Find("TurnTable/btnTurn").GetComponent<UIButton>();
		btnTurn.OnBindEventClick(OnButtonClick);

		txtFree = transform.Find("txtFree").GetComponent<Text>();
	}

	/// <summary>
	/// The speed is negative, so the spin is negative about z. Deceleration therefore has to be
	/// positive to bring it up to zero.
	/// </summary>
	public float rotateSpeed = -1500;
	public float maxRotateTime = 5;
	float curRotateTime = 0;
	float curRotateSpeed;
    float slowSpeed;
	bool isTurn = false;
    bool isSlowDown = false;
    int awardIndex;

	public override void Show ()
	{
		base.Show ();
		SetTurn (false);
        awardIndex = 0;
		tranPoint.eulerAngles = Vector3.zero;

		SetFreeText();
	}

	void OnButtonClick(GameObject go)
	{
		if (isTurn)
			return;

		if (go == btnInfo.gameObject) 
		{
			goTurnTableDes.SetActive(true);
		}
		else if (go == btnClose.gameObject) 
		{
            Debug.Log(awardIndex);
            // Closing the panel after landing on prize index 2 or 5 starts DoubleCoin(30f) on the
            // main panel.
            if (awardIndex == 2 || awardIndex == 5)
            {
                MainPanel mainPanel = UIManage.Instance.GetPanel("MainPanel") as MainPanel;
                if (mainPanel != null)
                    mainPanel.StartCoroutine(mainPanel.DoubleCoin(30f));
            }
            Hide();
		}
		else if (go == btnBuy.gameObject) 
		{
            if (PlayerData.Instance.IsEnoughDiamond(costNum))
            {
                PlayerData.Instance.AddDiamond(-costNum);
                SetTurn(true);
            }
		}
		else if (go == btnFree.gameObject) 
		{
            SystemCaller.Instance.DisplayADNotify("3");
		}
	}

	public void SetFreeText()
	{
		txtFree.text = string.Format("免费次数：{0}/{1}", PlayerData.Instance.freeTurnTableTimes, GlobalInitData.maxFreeTurnTableTimes);
	}

	/// <summary>
	/// Also resets the slow-down flag, timer and speed. Starting a spin additionally zeroes the
	/// pointer and prize index.
	/// </summary>
	public void SetTurn(bool _isTurn)
	{
        isTurn = _isTurn;
        isSlowDown = false;
        curRotateTime = 0;
        curRotateSpeed = rotateSpeed;
        
        if (_isTurn)
        {
            tranPoint.eulerAngles = Vector3.zero;
            awardIndex = 0;
        }
	}

	void Turn()
	{
		if (isTurn) 
		{
            if (curRotateTime < maxRotateTime)
            {
                curRotateTime += Time.deltaTime;
            }
            else
            {
				if (!isSlowDown)
				{
					CalcuSlowSpeed(tranPoint.eulerAngles.z % 360);
                    isSlowDown = true;
				}
				curRotateSpeed += slowSpeed * Time.deltaTime;
            }

			// The spin ends on the first frame the speed turns positive. SetTurn(false) runs
			// before Award, and awardIndex is kept for the close button.
			if (curRotateSpeed > 0)
			{
				SetTurn(false);

                Award();
			}
			else
			{
				tranPoint.Rotate(Vector3.forward * curRotateSpeed * Time.deltaTime);
			}
		}
	}

    void Award()
    {
        string prop = string.Empty;
        // An index with no case leaves prop empty, and the tip is still shown.
        switch ((eTurnAwardIndex)awardIndex)
        {
			case eTurnAwardIndex.Diamond10:
				prop = SetGetStr(EGlobalPropID.tenDiamond, 10);
				break;
			case eTurnAwardIndex.Diamond30:
				prop = SetGetStr(EGlobalPropID.TtenDiamond, 30);
				break;
            case eTurnAwardIndex.GoldProfit4Hour:
                prop = SetGetStr(EGlobalPropID.FourCoinIncome, 1);
                break;
            case eTurnAwardIndex.GoldProfit1Day:
                prop = SetGetStr(EGlobalPropID.DayCoinIncome, 1);
                break;
            case eTurnAwardIndex.ProfitAcc2Times:
                PlayerData.Instance.incomeTimer = 0;
                prop = SetGetStr(EGlobalPropID.tweIncome, 1);
                break;
            case eTurnAwardIndex.ProfitAcc5Times:
                PlayerData.Instance.incomeTimer = 0;
                prop = SetGetStr(EGlobalPropID.fiveIncome, 1);
                break;
        }
        RCUILogic.Instance.showTip(3, prop, null);
    }

    /// <summary>
    /// Produces "propId:count", for example "&lt;id&gt;:10" for ten diamonds.
    /// </summary>
    string SetGetStr(EGlobalPropID propId, int num)
    {
        return (int)propId+":"+num;
    }

    /// <summary>
    /// A uniform r is matched against cumulative fProbability / 100. For example, probabilities 10,
    /// 20, … give bounds 0.1, 0.3, …, and the first bound that is at least r chooses the prize. If
    /// r exceeds every bound, awardIndex keeps its earlier value. The braking distance is the
    /// current angle plus five turns plus one integer-divided slot width per index. From v² = 2ad,
    /// the deceleration is rotateSpeed² / (2 · distance): for -1500, angle 0, six slots and index
    /// 2, that is 2,250,000 / 3840 ≈ 586.
    /// </summary>
    void CalcuSlowSpeed(float remainDis)
    {
        float awardRotation = remainDis;

        float r = UnityEngine.Random.Range(0.0f, 1.0f);
        float[] fRangeArr = new float[TurnTableData.fProbability.Length];
        for (int i = 0; i < fRangeArr.Length; i++)
        {
            if (i == 0)
            {
                fRangeArr[i] = TurnTableData.fProbability[i] / 100f;
            }
            else
            {
                fRangeArr[i] = fRangeArr[i - 1] + TurnTableData.fProbability[i] / 100f;
            }
            if (r <= fRangeArr[i])
            {
                awardIndex = i;
                break;
            }
        }

        awardRotation += 360 * 5 + 360 / TurnTableData.fProbability.Length * awardIndex;

        slowSpeed = rotateSpeed / (awardRotation / rotateSpeed * 2);
    }

	void Update() 
	{
		Turn();
	}

	public override void Hide ()
	{
		base.Hide ();
	}
}
