/*
 * A panel whose Show and Hide only defer to UIBase.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 远征界面
/// </summary>
public class ExpeditePanel : UIBase
{
    public override void Show()
    {
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
