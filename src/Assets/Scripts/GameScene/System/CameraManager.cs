/*
 * Drives a singleton camera rig through three states: idle, snapping to a target every frame while
 * the car moves, and easing toward a fixed offset from the target on finish. On arrival it opens
 * the win panel through GamePanel and drops back to idle. ChangeCameraStata switches the state.
 * The finish state reads the target without a null check, so SetTarget must be called before
 * entering it.
 */
using UnityEngine;

public enum CMoveStata
{
    Nothing,
    CarMove,
    CarFinish
}
public class CameraManger : MonoBehaviour
{
    private GameObject m_target;
    public Camera pCamera;
    private CMoveStata m_CMoveStata;
    private GamePanel mGamePanel;
    private static CameraManger mInstance = null;
    public static CameraManger Instance
    {
        get
        {
            return mInstance;
        }
    }
    public CMoveStata p_CMoveState
    {
        get { return m_CMoveStata; }
    }
    public Material mapMat;
    public Texture2D[] texArray;
    // 胜利时镜头相对目标位置的偏移
    Vector3 finishPos = new Vector3(2, -1.4f, 18);

    public GameObject e_Victory;
    #region 心跳生命周期函数

    private void Awake()
    {
        Application.targetFrameRate = 60;
        // Instance stays null until Awake runs, and a later CameraManger overwrites it.
        mInstance = this;
    }

    // 每帧都会调用的一个生命周期函数
    private void Update()
    {
        switch (m_CMoveStata)
        {
            case CMoveStata.Nothing:
                break;
            case CMoveStata.CarMove:
                if (m_target != null)
                {
                    // Only the position is copied, so the rotation set in ChangeCameraStata is
                    // kept while following.
                    transform.position = m_target.transform.position;
                }
                break;
            case CMoveStata.CarFinish:
                // The Lerp factor is deltaTime*3. At 60 fps that is about 0.05, so each frame
                // closes about 5% of the remaining gap and never quite reaches the goal, hence the
                // 0.2 distance check below.
                transform.position = Vector3.Lerp(transform.position, m_target.transform.position + finishPos, Time.deltaTime * 3);
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 3);
                if(Vector3.Distance(transform.position, m_target.transform.position + finishPos) < 0.2f)
                {
                    // The panel is looked up once on first arrival, then cached.
                    if (mGamePanel == null)
                        mGamePanel = (GamePanel)UIManage.Instance.GetPanel("GamePanel");
                    mGamePanel.ShowPanel("WinPanel", true);
                    // 镜头回归待机状态
                    m_CMoveStata = CMoveStata.Nothing;

                }
                break;
        }
    }
    #endregion
    public void SetTarget(GameObject _target)
    {
        m_target = _target;
    }

    public void ChangeCameraStata(CMoveStata stata)
    {
        m_CMoveStata = stata;
        if (stata == CMoveStata.CarMove)
        {
            // This fixed starting pose is applied only on entering CarMove. Other states keep the
            // current transform.
            transform.position = new Vector3(5.24f, 0, -7.8f);
            transform.rotation = Quaternion.Euler(52.3f, 66.8f, 0);
        }
    }
}
