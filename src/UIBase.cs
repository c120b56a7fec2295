/*
 * Base for UI panels: Show asks UIManage to reparent the panel by its GameObject name and then
 * activates it, while Hide only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    protected bool m_bIsInit = false;

    public virtual void Init()
    {
    }

    public virtual void Show()
    {
        UIManage.Instance.ResetParent(gameObject.name);
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
