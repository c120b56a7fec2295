/*
 * Lazily created, lock-guarded singleton that hands out RenderTexObj instances with increasing ids
 * and keeps each one in a list. That list is used to destroy one object by id or all objects on
 * system shutdown. Cameras made for UI are placed under a shared root object far off at
 * (1000,1000,1000). When that root is made in OnSystemInit it is rotated -90 degrees about y and
 * kept across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderTextureManager : SystemBase
{
    #region static and member
    static object mLock = new object();
    static RenderTextureManager mInstance = null;
    #endregion

    public static RenderTextureManager Instance
    {
        get
        {
            lock (mLock)
            {
                if (null == mInstance)
                {
                    mInstance = new RenderTextureManager();
                }
                return mInstance;
            }
        }
    }

    const string RENDERTEXTURE_ROOT = "RenderTextureRoot";

    /// <summary>
    /// Pre-incremented before each use, so the first id is 1 and 0 is never handed out.
    /// </summary>
    uint mIdCount;
    GameObject mRenderTextureRoot;
    List<RenderTexObj> mRenderTexObjList = new List<RenderTexObj>();

    protected override void OnSystemInit()
    {
        base.OnSystemInit();
        if (null == mRenderTextureRoot)
        {
            mRenderTextureRoot = new GameObject(RENDERTEXTURE_ROOT);
            mRenderTextureRoot.transform.position = new Vector3(1000, 1000, 1000);
            mRenderTextureRoot.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
            // Keeps the root, and the cameras under it, alive when a new scene loads.
            Object.DontDestroyOnLoad(mRenderTextureRoot);
        }
    }

    public RenderTexObj CreateRenderTexObjectForUI(int width, int height)
    {
        RenderTexObj renderObj = new RenderTexObj();
        renderObj.Init(width, height, ++mIdCount);


        // A fallback for when OnSystemInit hasn't made the root. This path sets only the position,
        // not the rotation, and does not call DontDestroyOnLoad.
        if (null == mRenderTextureRoot)
        {
            mRenderTextureRoot = new GameObject(RENDERTEXTURE_ROOT);
            mRenderTextureRoot.transform.position = new Vector3(1000, 1000, 1000);
        }

        renderObj.SetParent(mRenderTextureRoot.transform);
        renderObj.SetCameraDefaultParam();

        mRenderTexObjList.Add(renderObj);

        return renderObj;
    }

    /// <summary>
    /// Unlike the UI variant, this one doesn't parent the camera or apply the default camera
    /// settings; it only creates and tracks the object.
    /// </summary>
    public RenderTexObj CreateRenderTexObject(int width, int height)
    {
        RenderTexObj renderObj = new RenderTexObj();
        renderObj.Init(width, height, ++mIdCount);

        mRenderTexObjList.Add(renderObj);

        return renderObj;
    }

    public void DestroyRenderObj(uint id)
    {
        // Destroys the camera and texture of the entry with this id and drops it from the list; an
        // unknown id changes nothing.
        for (int i = 0; i < mRenderTexObjList.Count; i++)
        {
            if (mRenderTexObjList[i].pId == id)
            {
                mRenderTexObjList[i].Destroy();
                mRenderTexObjList.RemoveAt(i);
            }
        }
    }

    protected override void OnSystemDestroy()
    {
        base.OnSystemDestroy();
        // Every tracked object is destroyed before the list is cleared.
        for (int i = 0; i < mRenderTexObjList.Count; i++)
        {
            mRenderTexObjList[i].Destroy();
        }
        mRenderTexObjList.Clear();
    }
}
