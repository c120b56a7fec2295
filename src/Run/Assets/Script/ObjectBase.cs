/// <summary>
/// Template base for lifecycle objects. Each public method (Init, Destroy, Update, FixedUpdate,
/// LateUpdate) just calls a matching protected virtual hook that does nothing by default.
/// Subclasses override the hooks, and callers drive the object through the public methods.
/// </summary>
public abstract class ObjectBase
{
    protected ObjectBase()
    { }

    public void Init()
    {
        this.OnInit();
    }

    public void Destroy()
    {
        this.OnDestroy();
    }

    public void Update(float deltaTime)
    {
        this.OnUpdate(deltaTime);
    }

    public void FixedUpdate(float deltaTime)
    {
        this.OnFixedUpdate(deltaTime);
    }

    public void LateUpdate(float deltaTime)
    {
        this.OnLateUpdate(deltaTime);
    }

    protected virtual void OnInit()
    { }

    protected virtual void OnDestroy()
    { }

    protected virtual void OnUpdate(float deltaTime)
    { }

    protected virtual void OnFixedUpdate(float deltaTime)
    { }

    protected virtual void OnLateUpdate(float deltaTime)
    { }
}
