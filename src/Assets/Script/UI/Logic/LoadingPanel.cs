/*
 * Drives the loading screen: Show resets progress and starts three coroutines, while Update moves
 * the shown percentage one point per frame toward a target that the coroutines raise. ILoadLevel
 * adds 50 after one frame. ILoadRes waits for the display to reach 50, creates the core managers
 * and adds the other 50. ILoadPlayer starts player loading once the display passes 70. At 100 the
 * main panel is shown and this one hidden, so loading takes at least 100 frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : UIBase
{
    Image m_imageProgress;
    /// <summary>
    /// Target percentage raised by the loaders; m_fCurFillAmount is the shown value, which trails
    /// it by one point per frame.
    /// </summary>
    float m_fFillAmount = 0f;
    float m_fCurFillAmount = 0;
    public RectTransform m_tankRT;
    public Text loadingText;

    public override void Init()
    {
        base.Init();
    }

    public override void Show()
    {
        base.Show();

        m_fCurFillAmount = 0f;
        m_fFillAmount = 0f;

        StartCoroutine(ILoadLevel());
        StartCoroutine(ILoadRes());
        StartCoroutine(ILoadPlayer());

        // Seeds the offline timestamp only when none exists, so the offline-profit check has a
        // time to measure from.
        if (PlayerData.Instance.pOffLineTime == null)
        {
            PlayerData.Instance.pOffLineTime = System.DateTime.Now.ToString();
        }

        List<string> panelNamelist = new List<string>() {
                "MainPanel",
                "GamePanel"
            };

        StartCoroutine(UIManage.Instance.ILoadResPanel(panelNamelist));
    }

    System.Collections.IEnumerator ILoadPlayer()
    {
        while (true)
        {
            // 70 can only be reached after ILoadRes has added its 50, because the target stays at
            // 50 until then.
            if (m_fCurFillAmount >= 70)
            {
                StartCoroutine(PlayerManager.Instance.ILoadResPlayer());
                yield break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// 尝试加载的资源
    /// </summary>
    System.Collections.IEnumerator ILoadRes()
    {
        while (true)
        {
            // Waits until the display has caught up with ILoadLevel's 50, so the object pool and
            // managers are created only after the first half is shown.
            if (m_fCurFillAmount >= 50)
            {
                //对象池预加载
                ObjectPool.GetInstance().PrestrainObj();

                GameObject.Instantiate(Resources.Load<GameObject>("UI/CameraManger"));
                GameObject uiCommunicator = GameObject.Instantiate(Resources.Load<GameObject>("UI/UICommunicator"));
                uiCommunicator.name = "UICommunicator";
                GameObject.Instantiate(Resources.Load<GameObject>("UI/SceneManager"));

                AddFillAmount(50);
                yield break;
            }
            yield return 0;
        }
    }

    System.Collections.IEnumerator ILoadLevel()
    {
        yield return 0;
        AddFillAmount(50);
        SEHAudioManager.Instance.AdvanceResLoad();
    }

    void SetFillAmount(float _value)
    {
        m_fFillAmount = _value;
    }

    public void AddFillAmount(float _value)
    {
        m_fFillAmount += _value;
    }

    public override void Hide()
    {
        base.Hide();
    }

    void Update()
    {
        if (m_fCurFillAmount < m_fFillAmount)
            m_fCurFillAmount += 1f;

        loadingText.text = m_fCurFillAmount.ToString() + "%";

        if (m_fCurFillAmount >= 100f)
        {
            UIManage.Instance.GetPanel("MainPanel").Show();
            Hide();
        }
    }
}
