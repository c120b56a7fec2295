/*
 * Drives the race car. While isMove is set, each click flips the target yaw between 0 and 90
 * degrees, the rotation eases toward it, and the car advances along its facing at a fixed speed.
 * Downward raycasts track the road piece underneath. Losing that piece stops the car and opens the
 * panel for the current level mode, while a finish piece stops it and switches the camera. InitCar
 * must run before the car moves, because it fetches the GamePanel used on stopping. Resurgence
 * needs a road piece recorded since the last InitCar.
 */
using UnityEngine;

/// <summary>
/// 赛车: 沿朝向行驶, 点击漂移转向(前/右), 射线检测路面
/// </summary>
public class CarCharacter : MonoBehaviour
{
    public GameObject m_model;
    public float diftInertia;
    public Transform r_Trail;
    public Transform l_Trail;
    public bool isMove;

    //车速
    float m_speed = 7f;
    //是否朝右
    bool m_isRight;
    //最后所在路段
    Transform m_lastLu;
    //最后经过的传送点
    Transform m_lastFPoint;
    GamePanel m_GamePanel;

    public void InitCar()
    {
        transform.position = new Vector3(5.7f, 0, -6.9f);
        m_isRight = false;
        transform.rotation = Quaternion.identity;
        m_lastLu = null;
        m_lastFPoint = null;
        m_GamePanel = (GamePanel)UIManage.Instance.GetPanel("GamePanel");

        CameraManger.Instance.SetTarget(gameObject);
        CameraManger.Instance.ChangeCameraStata(CMoveStata.CarMove);
    }

    //复活: 回到最后路段的起点, 朝路段方向
    public void Resurgence()
    {
        BoxCollider box = m_lastLu.GetComponent<BoxCollider>();
        Vector3 center = m_lastLu.position + box.center;
        // A piece longer in x than in z runs to the right. For size (20, 1, 4) the car faces 90
        // degrees and is placed 1 unit inside the piece's low-x end.
        m_isRight = box.size.x > box.size.z;
        if (m_isRight)
        {
            transform.position = new Vector3(center.x - box.size.x / 2 + 1, 0, center.z);
        }
        else
        {
            transform.position = new Vector3(center.x, 0, center.z - box.size.z / 2 + 1);
        }
        transform.rotation = Quaternion.Euler(0, m_isRight ? 90 : 0, 0);
    }

    private void Update()
    {
        if (!isMove)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            m_isRight = !m_isRight;
        }
        // The blend factor is deltaTime times diftInertia, so larger values turn faster and 0
        // never turns. Lerp clamps a factor above 1, which snaps straight to the target.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, m_isRight ? 90 : 0, 0), Time.deltaTime * diftInertia);
        transform.position += transform.forward * m_speed * Time.deltaTime;

        RaycastHit hit;
        //传送点(高于路面)
        if (LevelSystem.Instance.pLstata == LevelStata.EndLess && Physics.Raycast(transform.position + Vector3.up * 5, Vector3.down, out hit, 10)
            && hit.transform.name == "FPoint" && hit.transform != m_lastFPoint)
        {
            // Remembering the point stops the same teleport point from calling NextLevel again on
            // every frame the car stays over it.
            m_lastFPoint = hit.transform;
            LevelSystem.Instance.NextLevel();
        }

        //出路面
        if (!Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2))
        {
            Stop();
            m_GamePanel.isGameStart = false;
            if (LevelSystem.Instance.pLstata == LevelStata.Common)
            {
                m_GamePanel.ShowPanel("ResurgencePanel", true);
            }
            else
            {
                m_GamePanel.ShowPanel("EndLessPanel", true);
            }
            return;
        }
        m_lastLu = hit.transform;

        //终点
        if (hit.transform.name == "Lu00" || hit.transform.name == "Lu000")
        {
            Stop();
            m_GamePanel.numText = 100;
            CameraManger.Instance.ChangeCameraStata(CMoveStata.CarFinish);
        }
    }

    void Stop()
    {
        isMove = false;
        SEHAudioManager.Instance.StopAudio("Car01");
    }
}
