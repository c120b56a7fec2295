using UnityEngine;

public class ObjectLoader
{
    public static ResGameObject LoadGameObject(string objPath, bool createDefaultInstance = true)
    {
        ResGameObject res = ResGameObject.Create(objPath, createDefaultInstance);
        return res;
    }

    public static ResTexture2D LoadTexture2D(string objPath)
    {
        ResTexture2D res = ResTexture2D.Create(objPath);
        return res;
    }

    public static ResMaterial LoadMaterial(string objPath)
    {
        ResMaterial res = ResMaterial.Create(objPath);
        return res;
    }

    public static ResTextAsset LoadTextAsset(string objPath)
    {
        ResTextAsset res = ResTextAsset.Create(objPath);
        return res;
    }

    public static ResSprite LoadSprite(string objPath)
    {
        ResSprite res = ResSprite.Create(objPath);
        return res;
    }

    public static ResScriptableObject LoadScriptableObject(string objPath)
    {
        ResScriptableObject res = ResScriptableObject.Create(objPath);
        return res;
    }

    public static Sprite GetSpriteBySpriteHolder(string objPath)
    {
        ResScriptableObject scriptableObj = ObjectLoader.LoadScriptableObject(objPath);
        if(null != scriptableObj)
        {
            SpriteHolder holder = scriptableObj.GetScriptableObject<SpriteHolder>();
            if(null != holder)
            {
                scriptableObj.Destroy();
                return holder.pSprite;
            }
        }
        return null;
    }
}
