/*
 * Wraps single Unity assets loaded by path from Resources folders, one wrapper class per asset
 * type. Each static Create sets pPath, runs the base Init and returns the wrapper only when Init
 * reports success; otherwise it returns null. Each OnInit override starts from the base OnInit
 * result, loads its asset with Resources.Load and sets the result to true once the asset is found.
 * OnDestroy overrides call the base first and then drop the asset reference. ResGameObject can
 * also instantiate a scene copy of its prefab, and it destroys that copy on release.
 */
using UnityEngine;

public class ResGameObject : ResObject
{
    GameObject mPrefab = null;
    GameObject mGameObject = null;

    #region properties
    public GameObject pPrefab
    {
        set { mPrefab = value; }
        get { return mPrefab; }
    }

    public GameObject pGameObject
    {
        set { mGameObject = value; }
        get { return mGameObject; }
    }
    #endregion

    /// <summary>
    /// Returns null when Init fails, for example when the path is empty or no GameObject exists at
    /// that path under a Resources folder, so callers must null-check before reading pPrefab.
    /// </summary>
    public static ResGameObject Create(string path, bool createDefaultInstance = true)
    {
        ResGameObject resObj = new ResGameObject();
        resObj.pPath = path;
        if (resObj.Init(createDefaultInstance))
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        // A null or empty path skips loading entirely, so the result is whatever the base OnInit
        // returned.
        if (!string.IsNullOrEmpty(mPath))
        {
            // The path is relative to a Resources folder and has no file extension; Resources.Load
            // returns null when nothing of this type is found there.
            mPrefab = Resources.Load<GameObject>(mPath);
            if (null != mPrefab)
            {
                // The copy is renamed to the prefab's name, which removes the "(Clone)" suffix
                // that Instantiate appends.
                if (mCreateDefaultInstance)
                {
                    mGameObject = Object.Instantiate(mPrefab);
                    mGameObject.name = mPrefab.name;
                }
                // Success is reported only after the prefab loaded, whether or not an instance was
                // made.
                res = true;
            }
        }
        return res;
    }

    /// <summary>
    /// Destroys only the scene instance; the prefab reference stays, so another instance can still
    /// be made from pPrefab.
    /// </summary>
    public void ReleaseGameObject()
    {
        if (null != mGameObject)
        {
            // Object.Destroy takes effect at the end of the frame, so the field is cleared
            // straight away and pGameObject reads null at once.
            Object.Destroy(mGameObject);
        }
        mGameObject = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The instance is released before the prefab reference is dropped, so the prefab field is
        // cleared last.
        this.ReleaseGameObject();
        mPrefab = null;
    }
}

public class ResTexture2D : ResObject
{
    Texture2D mTexture = null;

    #region properties
    public Texture2D pTexture
    {
        set { mTexture = value; }
        get { return mTexture; }
    }
    #endregion

    public static ResTexture2D Create(string path)
    {
        ResTexture2D resObj = new ResTexture2D();
        resObj.pPath = path;
        if (resObj.Init())
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        if (!string.IsNullOrEmpty(mPath))
        {
            // Same pattern as ResGameObject but without an instance: the wrapper only holds the
            // loaded texture asset.
            mTexture = Resources.Load<Texture2D>(mPath);
            if (null != mTexture)
            {
                res = true;
            }

        }
        return res;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only the reference is dropped; nothing here unloads the asset from memory.
        mTexture = null;
    }
}

public class ResMaterial : ResObject
{
    Material mMaterial = null;

    public Material pMaterial
    {
        set { mMaterial = value; }
        get { return mMaterial; }
    }

    public static ResMaterial Create(string path)
    {
        ResMaterial resObj = new ResMaterial();
        resObj.pPath = path;
        if (resObj.Init())
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        if (!string.IsNullOrEmpty(mPath))
        {
            // Returns null, and Init then fails, when the asset at the path is not a Material.
            mMaterial = Resources.Load<Material>(mPath);
            if (null != mMaterial)
            {
                res = true;
            }
        }
        return res;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mMaterial = null;
    }
}

public class ResTextAsset : ResObject
{
    TextAsset mTextAsset = null;

    #region properties
    public TextAsset pText
    {
        set { mTextAsset = value; }
        get { return mTextAsset; }
    }
    #endregion

    public static ResTextAsset Create(string path)
    {
        ResTextAsset resObj = new ResTextAsset();
        resObj.pPath = path;
        if (resObj.Init())
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        if (!string.IsNullOrEmpty(mPath))
        {
            // TextAsset covers text and binary files imported into Resources; callers read its
            // contents through pText.
            mTextAsset = Resources.Load<TextAsset>(mPath);
            if (null != mTextAsset)
            {
                res = true;
            }
        }
        return res;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mTextAsset = null;
    }
}

public class ResSprite : ResObject
{
    Sprite mSprite = null;

    public Sprite pSprite
    {
        set { mSprite = value; }
        get { return mSprite; }
    }

    public static ResSprite Create(string path)
    {
        ResSprite resObj = new ResSprite();
        resObj.pPath = path;
        if (resObj.Init())
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        if (!string.IsNullOrEmpty(mPath))
        {
            // A Sprite is looked up at the path; when none of that type is found the wrapper is
            // not returned by Create.
            mSprite = Resources.Load<Sprite>(mPath);
            if (null != mSprite)
            {
                res = true;
            }
        }
        return res;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mSprite = null;
    }
}

public partial class ResScriptableObject : ResObject
{
    ScriptableObject mScriptableObject = null;

    public ScriptableObject pScriptableObject
    {
        set { mScriptableObject = value; }
        get { return mScriptableObject; }
    }

    public static ResScriptableObject Create(string path)
    {
        ResScriptableObject resObj = new ResScriptableObject();
        resObj.pPath = path;
        if (resObj.Init())
        {
            return resObj;
        }
        return null;
    }

    protected override bool OnInit()
    {
        bool res = base.OnInit();
        if (!string.IsNullOrEmpty(mPath))
        {
            // Loads as the base ScriptableObject type, so an asset of any ScriptableObject
            // subclass matches and callers cast it to the concrete type.
            mScriptableObject = Resources.Load<ScriptableObject>(mPath);
            if (null != mScriptableObject)
            {
                res = true;
            }
        }
        return res;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mScriptableObject = null;
    }
}
