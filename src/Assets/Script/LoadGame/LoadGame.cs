/*
 * On the first Start of the session it loads player data, keeps EventSystem across scenes, shows
 * the LoadingPanel and refills free turntable spins on a daily reset. Every Start adds the seconds
 * spent offline to a running income timer. Update handles Escape and expires the timed income
 * multipliers after 180 seconds of timer. When the app loses focus or quits, the current time is
 * saved as the offline time that the next Start reads.
 */
using System;
using UnityEngine;

public class LoadGame : MonoBehaviour
{
    private static LoadGame mInstance;
    /// <summary>
    /// Static, so it survives scene reloads and the one-time block runs once per session.
    /// </summary>
    private static bool m_bIsInit = true;
    public static LoadGame Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new LoadGame();
            }
            return mInstance;
        }
    }


    // Use this for initialization
    void Start()
    {
        // Set here on each Start, so Instance refers to the component in the current scene.
        mInstance = this;
        if (m_bIsInit)
        {
            PlayerData.Instance.Load();
            GameObject refreshUpdateData = new GameObject("RefreshUpdateData");
            GameObject es = GameObject.Find("EventSystem");
            DontDestroyOnLoad(es);

            UIManage.Instance.GetPanel("LoadingPanel").Show();
            // When ZeroUpdateData returns true, the free spins are reset to their maximum and
            // saved straight away.
            if (PlayerData.Instance.ZeroUpdateData())
            {
                Debug.LogError("零点刷新");
                PlayerData.Instance.freeTurnTableTimes = GlobalInitData.maxFreeTurnTableTimes;
                PlayerData.Instance.Save();
            }

            m_bIsInit = false;
        }

        if (PlayerData.Instance.incomeTimer > 0)
        {
            // pOffLineTime is written with DateTime.Now.ToString() and read back with
            // DateTime.Parse. Example: a timer at 100 s after 90 s offline becomes 190 s, so boost
            // time keeps running while the app is away.
            TimeSpan ts = DateTime.Now.Subtract(DateTime.Parse(PlayerData.Instance.pOffLineTime));
            PlayerData.Instance.incomeTimer += (float)ts.TotalSeconds;
        }

    }

    void Update()
    {
        // Escape quits when QuitGameCtr returns 1 and otherwise shows tip 4.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SystemCaller.Instance.QuitGameCtr() == 1)
            {
                SystemCaller.Instance.QuitGame();
            }
            else
            {
                RCUILogic.Instance.showTip(4, null, null);
            }
        }

        // The three flag combinations below do not overlap. Gain is 5 + buffer for five-only, 2 +
        // buffer for two-only and 7 + buffer for both. When the timer expires, Gain falls back to
        // 1 + buffer if the buffer is positive, and to 0 otherwise.
        if (PlayerData.Instance.isFiveIncome && !PlayerData.Instance.istwoIncome)
        {
            // This branch checks the timer before adding deltaTime; the other two branches add
            // first.
            if (PlayerData.Instance.incomeTimer >= 180f)
            {
                PlayerData.Instance.isFiveIncome = false;
                PlayerData.Instance.incomeTimer = 0.0f;
                PlayerData.Instance.Gain = RCUILogic.Instance.GetBufferVal() > 0 ? 1 + RCUILogic.Instance.GetBufferVal() : 0;
            }
            else
            {
                PlayerData.Instance.incomeTimer += Time.deltaTime;
                PlayerData.Instance.Gain = 5f + RCUILogic.Instance.GetBufferVal();

            }
        }
        if (PlayerData.Instance.istwoIncome && !PlayerData.Instance.isFiveIncome)
        {

            PlayerData.Instance.incomeTimer += Time.deltaTime;
            if (PlayerData.Instance.incomeTimer >= 180f)
            {
                PlayerData.Instance.istwoIncome = false;
                PlayerData.Instance.incomeTimer = 0.0f;
                PlayerData.Instance.Gain = RCUILogic.Instance.GetBufferVal() > 0 ? 1 + RCUILogic.Instance.GetBufferVal() : 0;

            }
            else
            {
                PlayerData.Instance.Gain = 2f + RCUILogic.Instance.GetBufferVal();

            }
        }
        // Expiry here clears only istwoIncome and resets the timer. Example: with both on from 0
        // s, at 180 s the next frame enters the five-only branch for another 180 s at 5 + buffer.
        if (PlayerData.Instance.istwoIncome && PlayerData.Instance.isFiveIncome)
        {
            PlayerData.Instance.incomeTimer += Time.deltaTime;
            if (PlayerData.Instance.incomeTimer >= 180f)
            {
                PlayerData.Instance.istwoIncome = false;
                PlayerData.Instance.incomeTimer = 0.0f;
                PlayerData.Instance.Gain = RCUILogic.Instance.GetBufferVal() > 0 ? 1 + RCUILogic.Instance.GetBufferVal() : 0;
            }
            else
            {
                PlayerData.Instance.Gain = 7f + RCUILogic.Instance.GetBufferVal();
            }
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // All audio is muted while the app is unfocused.
        SEHAudioManager.Instance.MuteAllAudio(!focusStatus);
        if (!focusStatus)
        {
            // The offline time is saved on focus loss so the next Start can credit the time spent
            // away.
            PlayerData.Instance.pOffLineTime = System.DateTime.Now.ToString();
            PlayerData.Instance.Save();
        }
    }

    void OnApplicationQuit()
    {
        PlayerData.Instance.pOffLineTime = System.DateTime.Now.ToString();
        PlayerData.Instance.Save();
    }
}
