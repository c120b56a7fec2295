/*
 * Lazily created singleton that owns the UI camera, its canvas and a name-keyed cache of panels
 * loaded from Resources/UI. The constructor creates the camera and event system and keeps both
 * across scene loads. Panels enter the cache either in bulk through ILoadResPanel, which loads
 * them hidden and advances the loading bar, or one at a time through GetPanel. ClearUI destroys
 * the whole cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIManage
{
	public static UIManage Instance{
		get
		{
			if (mInstance == null)
			{
				mInstance = new UIManage();
			}
			return mInstance;
		}
	}

	private static UIManage mInstance = null;

	public Camera pCamera2D
	{
		get 
		{
			return m_camera2D;
		}
	}

	public Canvas pCanvas
	{
		get 
		{
			return m_canvas;
		}
	}

	public RectTransform pCanvasRT
	{
		get 
		{
			return m_canvasRT;
		}
	}

	private Camera m_camera2D = null;
	private Canvas m_canvas = null;
	private RectTransform m_canvasRT = null;
	private Dictionary<string, UIBase> m_dicUIBase = null;
	private string m_strPath = "UI/";

	public UIManage()
	{
		GameObject tmpCamera = Object.Instantiate(Resources.Load("UI/UICamera")) as GameObject;
		tmpCamera.name = "UICamera";
		tmpCamera.transform.position = new Vector3(0, 100, 0);
		m_camera2D = tmpCamera.GetComponent<Camera>();
		GameObject.DontDestroyOnLoad(m_camera2D.gameObject);
		m_dicUIBase = new Dictionary<string, UIBase>();
		// The canvas must be the first child of the camera prefab. ResetParent relies on the same
		// layout.
		m_canvas = m_camera2D.transform.GetChild(0).GetComponent<Canvas>();
		m_canvasRT = m_canvas.GetComponent<RectTransform>();

		GameObject eventGo = Object.Instantiate(Resources.Load("UI/EventSystem")) as GameObject;
		GameObject.DontDestroyOnLoad(eventGo);
	}

    /// <summary>
    /// All loads start together and are polled each frame until every one is done. The panels are
    /// then created one per frame, so the 50 points of progress are spread evenly: 5 names give 10
    /// per panel. The LoadingPanel lookup loads that panel through GetPanel if it is not cached
    /// yet. Dictionary.Add throws on a name that is already cached.
    /// </summary>
    public IEnumerator ILoadResPanel(List<string> _lstUIName)
    {
        int iFinsihCount = 0;
        float fFillAmount = 50f / _lstUIName.Count;

        List<ResourceRequest> lstResourceRequest = new List<ResourceRequest>();
        for(int i=0; i<_lstUIName.Count; i++)
        {
            lstResourceRequest.Add(Resources.LoadAsync(m_strPath + _lstUIName[i]));
        }

        while (true)
        {
            iFinsihCount = 0;
            for(int i=0; i<lstResourceRequest.Count; i++)
            {
                if (lstResourceRequest[i].isDone)
                    ++iFinsihCount;
            }

            if(iFinsihCount >= lstResourceRequest.Count)
            {
                for(int i=0; i<lstResourceRequest.Count; i++)
                {
                    GameObject gameObj = Object.Instantiate(lstResourceRequest[i].asset) as GameObject;
                    gameObj.name = _lstUIName[i];
                    gameObj.transform.SetParent(m_canvas.transform);
                    RectTransform rt = gameObj.GetComponent<RectTransform>();
                    rt.anchoredPosition3D = Vector3.zero;
                    // A zero sizeDelta makes the panel's rect equal its anchor rect.
                    rt.sizeDelta = new Vector2(0, 0);
                    gameObj.transform.localScale = Vector3.one;
                    UIBase uib = gameObj.GetComponent<UIBase>();
                    uib.Init();
                    uib.Hide();
                    m_dicUIBase.Add(_lstUIName[i], uib);
                    yield return 0;
                    (GetPanel("LoadingPanel") as LoadingPanel).AddFillAmount(fFillAmount);
                }
                yield break;
            }
            yield return 0;
        }
    }

	/// <summary>
	/// Returns the cached panel, or loads, initialises and caches it. Unlike bulk loading, it
	/// leaves the new panel shown. It returns null when no prefab exists at that path.
	/// </summary>
	public UIBase GetPanel(string _uiName)
	{
		if (!m_dicUIBase.ContainsKey(_uiName))
		{
			Object objPrefab = Resources.Load(m_strPath + _uiName);
			if (objPrefab == null)
			{
				return null;
			}
			
			if (m_camera2D == null)
			{
				m_camera2D = GameObject.Find("UICamera").GetComponent<Camera>();
			
			}
			GameObject tmpGo = Object.Instantiate(objPrefab) as GameObject;
			tmpGo.name = _uiName;
			tmpGo.transform.SetParent(m_canvas.transform);
			RectTransform rt = tmpGo.GetComponent<RectTransform>();
			rt.anchoredPosition3D = Vector3.zero;
			rt.sizeDelta = new Vector2(0, 0);
			tmpGo.transform.localScale = Vector3.one;
			UIBase uib = tmpGo.GetComponent<UIBase>();
			uib.Init();
			m_dicUIBase.Add(_uiName, uib);
			return uib;
		}
		return m_dicUIBase[_uiName];
	}

	public T Get<T>(string _uiName)
	{
		return default(T);
	}

	/// <summary>
	/// Throws if the name is not cached. The panel is detached and reattached under the canvas,
	/// then its offsets are reset.
	/// </summary>
	public void ResetParent(string _uiName)
	{
		m_dicUIBase[_uiName].transform.SetParent(null);
		m_dicUIBase[_uiName].transform.SetParent(m_camera2D.transform.GetChild(0));
		RectTransform rt = m_dicUIBase[_uiName].GetComponent<RectTransform>();
		rt.anchoredPosition3D = Vector3.zero;
		rt.sizeDelta = new Vector2(0, 0);
	}

	/// <summary>
	/// After this the cache is empty, so later GetPanel calls create fresh panels.
	/// </summary>
	public void ClearUI()
	{
		foreach(UIBase uib in m_dicUIBase.Values)
		{
			GameObject.Destroy(uib.gameObject);
		}
		m_dicUIBase.Clear();
	}
}
