/*
 * Base lifecycle for loadable resources: Init records the default-instance flag, runs the
 * overridable OnInit, and calls Destroy if that fails; the finalizer destroys objects that are
 * still initialized.
 */
using UEObject = UnityEngine.Object;

// 我们定义所有资源加载对象的根基类
public abstract class ResObject
{
    protected bool mInit;
    protected bool mCreateDefaultInstance;

    protected string mPath = string.Empty;

    public ResObject()
    {
        mInit = false;
    }

    public string pPath
    {
        get { return mPath; }
        set { mPath = value; }
    }

    ~ResObject()
    {
        if (mInit) Destroy();
    }

    public bool pInit
    {
        get { return mInit; }
    }

    public bool Init(bool createDefaultInstance = true)
    {
        mCreateDefaultInstance = createDefaultInstance;
        mInit = OnInit();
        if (!mInit)
            Destroy();
        return mInit;
    }

    public void Destroy()
    {
        // Cleared before OnDestroy so the finalizer skips a second Destroy.
        mInit = false;
        OnDestroy();
    }

    protected virtual bool OnInit()
    {
        // Subclasses must override this, or Init always fails and clears the path.
        return false;
    }

    protected virtual void OnDestroy()
    {
        mPath = string.Empty;
    }
}
