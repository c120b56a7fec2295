/*
 * Parses a Resources text asset into LitJson data, or gives null when no asset exists at that
 * path.
 */
using LitJson;
using UnityEngine;

public class LoadJsonBase
{
    //Resources下的json文本, 没有则为null
    public static JsonData LoadDataPath(string path)
    {
        TextAsset text = Resources.Load<TextAsset>(path);
        if (text == null)
        {
            return null;
        }
        return JsonMapper.ToObject(text.text);
    }
}
