// Stand-in for the bridge to the phone's ad SDK and exit dialog (SystemCaller): no ads or dialogs here.
// An ad is watched to its end at once and, like the SDK, answers with GetAD(id) on the object named
// "UICommunicator" on the next frame.
using UnityEngine;

public class SystemCaller : SingletonNoMono<SystemCaller>
{
    public void DisplayADNotify(string id)
    {
        new GameObject("AdCallback").AddComponent<AdCallback>().m_Id = id;
    }

    // no banner on this platform
    public void DisplayBannerNotify(string id)
    {
    }

    // no exit dialog of the platform's own: the game shows its tip
    public int QuitGameCtr()
    {
        return 0;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    class AdCallback : MonoBehaviour
    {
        public string m_Id;

        void Update()
        {
            GameObject.Find("UICommunicator").SendMessage("GetAD", m_Id);
            Destroy(gameObject);
        }
    }
}
