/*
 * Info popup for the turntable that lists each prize's description and percentage. Start clones a
 * template row once per entry in TurnTableData.desProbability and then hides the template. The
 * close button hides the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TurnTableDes : UIBase
{
	UIButton btnClose;

	public TurnTableDes()
	{

	}

	void Start()
	{
		// Runs once, the first time the object is enabled. The list is therefore built once.
		btnClose = transform.Find("Bg/btnClose").GetComponent<UIButton>();
		btnClose.OnBindEventClick(OnButtonClick);

		goDesItem = transform.Find("Bg/ItemList/Item").gameObject;
		CreateDesList();
		goDesItem.SetActive(false);
	}

	GameObject goDesItem;
	List<GameObject> listDes;

	/// <summary>
	/// Each clone is placed under the template's parent with identity local transform. Its percent
	/// text comes from fProbability at the same index, so that array must be at least as long as
	/// desProbability.
	/// </summary>
	void CreateDesList()
	{
		listDes = new List<GameObject>();
		for (int i = 0; i < TurnTableData.desProbability.Length; i++) 
		{
            Debug.Log("i=" + i);
			Transform tran = GameObject.Instantiate<GameObject>(goDesItem).transform;
			tran.parent = goDesItem.transform.parent;
			tran.localPosition = Vector3.zero;
			tran.localScale = Vector3.one;
			tran.localRotation = Quaternion.identity;
			tran.gameObject.SetActive(true);
            tran.Find("txtDes").GetComponent<Text>().text = TurnTableData.desProbability[i];
            tran.Find("texPercent").GetComponent<Text>().text = TurnTableData.fProbability[i].ToString() + "%";
		}
	}

	public override void Show ()
	{
		base.Show ();
	}

	void OnButtonClick(GameObject go)
	{
		if (go == btnClose.gameObject) 
		{
			Hide();
		}
	}

	public override void Hide ()
	{
		base.Hide ();
	}
}
