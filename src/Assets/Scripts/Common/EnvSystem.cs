/*
 * A lazily created singleton that sets the scene fog colour from a skin number given as a string.
 */
using UnityEngine;

/// <summary>
/// 场景环境: 按皮肤设置雾色
/// </summary>
public class EnvSystem
{
    public static EnvSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EnvSystem();
            }
            return _instance;
        }
    }

    //皮肤1001..1005的雾色
    private Color[] fogColors =
    {
        new Color(0.6f, 0.8f, 1f),
        new Color(1f, 0.8f, 0.6f),
        new Color(0.7f, 1f, 0.7f),
        new Color(0.9f, 0.7f, 1f),
        new Color(0.8f, 0.8f, 0.8f),
    };

    //index: 皮肤-1000
    public void InitIndex(string index)
    {
        // Valid inputs are "1" to "5": for example "3" selects fogColors[2]. A number outside that
        // range throws, and text that is not a number throws as well.
        RenderSettings.fogColor = fogColors[int.Parse(index) - 1];
    }

    //无限模式换路: 皮肤+1000
    public void ChangeColor(string index)
    {
        // Valid inputs are "2001" to "2005": for example "2003" also selects fogColors[2].
        RenderSettings.fogColor = fogColors[int.Parse(index) - 2001];
    }

    private static EnvSystem _instance = null;
}
