/*
 * Pairs a new camera GameObject with a RenderTexture that the camera draws into. Init must run
 * first, because the wrapper properties forward to the camera. Init builds the camera and texture
 * and returns false if the texture can't be created on the GPU. SetParent places the camera by its
 * id, SetCameraDefaultParam sets a transparent clear and a one-layer culling mask, and Destroy
 * tears everything down.
 */
using UnityEngine;

public class RenderTexObj
{
    /// <summary>
    /// {0} is the object's id, so every camera object gets a distinct name.
    /// </summary>
    const string RENDER_CAMERA_NAME = "RenderCamera_{0}";

    uint mId;
    RenderTexture mRenderTexture;
    Camera mCamera;

    #region properties
    public uint pId
    {
        get { return mId; }
        set { mId = value; }
    }

    public RenderTexture pRenderTexture
    {
        get { return mRenderTexture; }
        set { mRenderTexture = value; }
    }

    public Camera pCamera
    {
        get { return mCamera; }
        set { mCamera = value; }
    }

    public CameraClearFlags pClearFlags
    {
        get { return mCamera.clearFlags; }
        set { mCamera.clearFlags = value; }
    }

    public Color pCameraColor
    {
        get { return mCamera.backgroundColor; }
        set { mCamera.backgroundColor = value; }
    }

    public int pCullingMask
    {
        get { return mCamera.cullingMask; }
        set { mCamera.cullingMask = value; }
    }

    public bool pCameraOrthographic
    {
        get { return mCamera.orthographic; }
        set { mCamera.orthographic = value; }
    }

    public float pCameraOrthographicSize
    {
        get { return mCamera.orthographicSize; }
        set { mCamera.orthographicSize = value; }
    }

    public float pCameraNear
    {
        get { return mCamera.nearClipPlane; }
        set { mCamera.nearClipPlane = value; }
    }

    public float pCameraFar
    {
        get { return mCamera.farClipPlane; }
        set { mCamera.farClipPlane = value; }
    }

    public Vector3 pCameraPosition
    {
        get { return mCamera.transform.position; }
        set { mCamera.transform.position = value; }
    }

    public Vector3 pCameraEulerAngles
    {
        get { return mCamera.transform.eulerAngles; }
        set { mCamera.transform.eulerAngles = value; }
    }
    #endregion

    public bool Init(int texWidth, int texHeight, uint id)
    {
        mId = id;
        string cameraName = string.Format(RENDER_CAMERA_NAME, mId);
        GameObject cameraObj = new GameObject(cameraName);
        mCamera = cameraObj.AddComponent<Camera>();
        // The texture uses a 24-bit depth buffer and the ARGB32 format, so its alpha channel
        // carries through to the UI.
        mRenderTexture = new RenderTexture(texWidth, texHeight, 24, RenderTextureFormat.ARGB32);
        if (mRenderTexture.Create())
        {
            mRenderTexture.name = "RenderTexture_" + mId;
            mCamera.targetTexture = mRenderTexture;
            return true;
        }
        // On failure the camera object already exists but has no target texture.
        return false;
    }

    public void SetParent(Transform parent)
    {
        mCamera.transform.SetParent(parent, false);
        mCamera.transform.localScale = Vector3.one;
        // Spreads cameras 10 units apart along local x by id, for example id 3 sits at x = 30.
        mCamera.transform.localPosition = new Vector3(mId * 10, 0, 0);
        mCamera.transform.localRotation = Quaternion.identity;
    }

    public void SetCameraDefaultParam()
    {
        mCamera.clearFlags = CameraClearFlags.SolidColor;
        // A background alpha of 0 leaves only the rendered models visible on the RawImage.
        mCamera.backgroundColor = new Color(0, 0, 0, 0);
        // The mask has a single bit set, so only objects on the Character layer are drawn.
        mCamera.cullingMask = 1 << LayerMask.NameToLayer("Character");
    }

    public void Destroy()
    {
        if (null != mCamera)
        {
            // Disabling first stops the camera rendering before its deferred destroy, and setting
            // the fields to null makes a second Destroy do nothing.
            mCamera.enabled = false;
            Object.Destroy(mCamera.gameObject);
            mCamera = null;
        }
        if (null != mRenderTexture)
        {
            // Release frees the GPU memory at once; Destroy then removes the texture object
            // itself.
            mRenderTexture.Release();
            Object.Destroy(mRenderTexture);
            mRenderTexture = null;
        }
    }
}
