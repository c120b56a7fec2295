/*
 * Shows 3D car models inside a UI RawImage. The constructor gets a camera and render texture from
 * RenderTextureManager, sized to the image's rect, and sets that texture on the image. It then
 * creates an "Idles" root under the camera's parent. ShowCar and AddIdle load a prefab from the
 * car folder, instantiate it under that root and track the newest model. ReleaseSourse returns the
 * camera and texture to the manager and destroys the root.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RenderIdleUnit
{
    /// <summary>
    /// {0} is filled with a car name in ShowCar and with a numeric id in AddIdle.
    /// </summary>
    const string IDLE_PATH = "Prefabs/Car/{0}";
    const string arms_PATH = "Prefabs/Weapon/{0}";//car arms



    RawImage rawImg;
    Transform camRoot;
    Transform IdleRoot;
    Transform IdleTrans;

    #region properties
    public RenderTexture pTexture
    {
        get;
        set;
    }
    public RenderTexObj pRenderTexObj
    {
        get;
        set;
    }
    public Transform pIdleTrans { get { return IdleTrans; } }
    #endregion

    public RenderIdleUnit(RawImage rImg)
    {
        rawImg = rImg;
        this.Init();
    }

    public void Init()
    {
        // The rect size is in the RectTransform's own units, truncated to whole numbers, and
        // becomes the texture's pixel size.
        int width = (int) rawImg.rectTransform.rect.width;
        int height = (int) rawImg.rectTransform.rect.height;
        pRenderTexObj = RenderTextureManager.Instance.CreateRenderTexObjectForUI(width, height);
        pRenderTexObj.pCameraOrthographic = true;
        // The orthographic size is half the view height in world units, so a small value frames a
        // small model closely.
        pRenderTexObj.pCameraOrthographicSize = 0.7f;
        rawImg.texture = pRenderTexObj.pRenderTexture;
        camRoot = pRenderTexObj.pCamera.transform;
        pTexture = pRenderTexObj.pRenderTexture;
        // Creates the first root; camRoot must already be set, because the root is parented to the
        // camera's parent.
        ClearIdles();
    }

    public void setRenderCamera(Vector3 rotation)
    {
        // This sets local x to 10 whatever x offset SetParent had given the camera from its id.
        this.camRoot.localPosition = new Vector3(10, 0, 0);
        this.camRoot.localEulerAngles = rotation;
    }

    /// <summary>
    /// Destroying the old root removes every model under it. The new root sits 10 units along local
    /// z and idleYoffset lower, in the same parent as the camera.
    /// </summary>
    public void ClearIdles(float idleYoffset = -0.5f)
    {
        if (IdleRoot != null)
        {
            Object.Destroy(IdleRoot.gameObject);
        }
        IdleRoot = new GameObject("Idles").transform;
        IdleRoot.parent = camRoot.parent;
        IdleRoot.localPosition = new Vector3(0, idleYoffset, 10);
        IdleRoot.localRotation = Quaternion.identity;
    }
    public void ShowCar(string CarName, Vector3 CarPos,Vector3 CarScalePos)
    {
        ResGameObject resGameObj = ObjectLoader.LoadGameObject(string.Format(IDLE_PATH, CarName), true);
        GameObject go = null;
        if (resGameObj != null)
        {
            // A separate copy is made from pPrefab, and this copy is the one that gets parented
            // and tracked.
            go = Object.Instantiate(resGameObj.pPrefab);
            if (null != go)
            {
                go.name = CarName;
            }
            resGameObj.Destroy();
        }
        else
        {
            return;
        }
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        go.transform.SetParent(IdleRoot);
        go.transform.localPosition = CarPos;
        // The scale is set on the root, not the car, so it affects every model under the root.
        this.IdleRoot.transform.localScale = CarScalePos;

        // Only the most recently added model is kept in IdleTrans.
        IdleTrans = go.transform;

    }


    /// <summary>
    /// Returns the Animator on the model's first child, so the prefab must have a child; returns
    /// null when the prefab isn't found.
    /// </summary>
    public Animator AddIdle(int id, Vector3 posFix)
    {
        ResGameObject resGameObj = ObjectLoader.LoadGameObject(string.Format(IDLE_PATH, id), true);
        GameObject go = null;
        if (resGameObj != null)
        {
            go = Object.Instantiate(resGameObj.pPrefab);
            if (null != go)
            {
                go.name = id.ToString();
            }
            resGameObj.Destroy();
        }
        else
        {
            return null;
        }
        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
        go.transform.SetParent(IdleRoot);
        go.transform.localPosition = posFix;
        Animator animator = go.transform.GetChild(0).GetComponent<Animator>();

        IdleTrans = go.transform;
        return animator;
    }

    public void CreateEffect(int id, Vector3 posFix)
    {
    }

    public void ShowHideRenderIdle(bool isShow)
    {
        if (pRenderTexObj == null)
        {
            return;
        }
        if (pRenderTexObj.pCamera == null)
        {
            return;
        }
        // Turning off the camera's GameObject stops rendering into the texture; the texture then
        // keeps its last image.
        pRenderTexObj.pCamera.gameObject.SetActive(isShow);
    }

    public string GetIdleName()
    {
        // Returns the name of the root's first child, which is the car name or id used when it was
        // added; returns null when the root is empty.
        string idleName = null;
        if (IdleRoot != null && IdleRoot.childCount > 0)
        {
            idleName = IdleRoot.transform.GetChild(0).name;
        }
        return idleName;
    }

    public void ReleaseSourse()
    {
        // Frees the camera and texture through the manager by id, then destroys the models' root.
        RenderTextureManager.Instance.DestroyRenderObj(pRenderTexObj.pId);
        if (IdleRoot != null)
        {
            Object.Destroy(IdleRoot.gameObject);
        }
    }
}
