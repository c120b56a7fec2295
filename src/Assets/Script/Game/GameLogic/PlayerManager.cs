/*
 * Builds the player car. It takes a "Car" object from ObjectPool, attaches a model chosen by
 * PlayerData.pCarType as a child, and sets drift inertia from CarData at the player's CarMaxLevel.
 * ILoadResPlayer must finish before StartPlayer or ChangeCarType, because both use m_player and
 * m_CarCharacter. ChangeCarType swaps the model by recycling the old one, fetching the new one and
 * moving the trail transforms onto it.
 */
using System.Collections;
using UnityEngine;

public class PlayerManager
{
    #region 单例模式

    private static PlayerManager mInstance = null;

    public static PlayerManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new PlayerManager();
            }

            return mInstance;
        }
    }

    #endregion

    private GameObject m_player;
    private CarCharacter m_CarCharacter;

    /// <summary>
    /// Local offsets for the trails on a new model: the left trail is placed at x = -0.5 and the
    /// right trail at x = +0.5.
    /// </summary>
    Vector3 trailRpos = new Vector3(-0.5f, 0.3f, -0.7f);
    Vector3 trailLpos = new Vector3(0.5f, 0.3f, -0.7f);
    public GameObject p_player { get { return m_player; } }
    public CarCharacter p_CarCharacter { get { return m_CarCharacter; } }

    GameObject carType;

    /// <summary>
    /// 加载玩家实例
    /// </summary>
    public IEnumerator ILoadResPlayer()
    {
        m_player = ObjectPool.GetInstance().GetObj("Prefabs/Car/Car", "Car");
        m_player.SetActive(false);
        m_CarCharacter = m_player.GetComponent<CarCharacter>();
        m_CarCharacter.m_model = carType;
        // Worked example: if the table value at the current level is 10, the inertia is 5 - 10 *
        // 0.03 = 4.7.
        m_CarCharacter.diftInertia = 5 - CarData.DiftInertia[PlayerData.Instance.CarMaxLevel] * 0.03f;

        string cTStr = PlayerData.Instance.pCarType;
        carType = ObjectPool.GetInstance().GetObj("Prefabs/Car/Car_" + cTStr, "Car_" + cTStr);
        carType.transform.SetParent(m_player.transform);
        carType.transform.localPosition = Vector3.zero;
        m_CarCharacter.m_model = carType;

        // The trails move under the model so they follow it.
        m_CarCharacter.r_Trail.SetParent(carType.transform);
        m_CarCharacter.l_Trail.SetParent(carType.transform);

        // The coroutine finishes one frame after the load.
        yield return 0;
    }

    /// <summary>
    /// 开始玩家游戏
    /// </summary>
    public void StartPlayer()
    {
        // The car is activated with movement off, then reset through InitCar.
        m_player.SetActive(true);
        m_CarCharacter.isMove = false;
        m_CarCharacter.InitCar();
    }

    public void ChangeCarType(string index)
    {
        // Selecting the current type does nothing, so the model is not recycled and no save
        // happens.
        if (PlayerData.Instance.pCarType == index)
        {
            return;
        }
        PlayerData.Instance.pCarType = index;
        // The old model is recycled while the trails are still its children, so they travel to the
        // recycle point with it.
        ObjectPool.GetInstance().RecycleObj(carType);
        carType = ObjectPool.GetInstance().GetObj("Prefabs/Car/Car_" + index, "Car_" + index);
        carType.transform.SetParent(m_player.transform);
        carType.transform.localPosition = Vector3.zero;
        m_CarCharacter.m_model = carType;

        m_CarCharacter.r_Trail.SetParent(carType.transform);
        m_CarCharacter.l_Trail.SetParent(carType.transform);

        // After reparenting, the trails keep their world position at the recycle point, so their
        // local positions are reset here.
        m_CarCharacter.l_Trail.transform.localPosition = trailRpos;
        m_CarCharacter.r_Trail.transform.localPosition = trailLpos;

        m_CarCharacter.diftInertia = 5 - CarData.DiftInertia[PlayerData.Instance.CarMaxLevel] * 0.03f;
        PlayerData.Instance.Save();
    }
}
