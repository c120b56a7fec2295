/*
 * Adds a second layer of hooks on top of ObjectBase. Each ObjectBase hook is overridden to call
 * the base and then an OnSystem* virtual, so Init leads to OnInit and then OnSystemInit. Public
 * methods for level unload, level load and application focus forward to their own hooks too.
 * Subclasses such as RenderTextureManager override only the OnSystem* methods.
 */
using UnityEngine;

public abstract class SystemBase : ObjectBase
{
    protected SystemBase()
    { }

    protected override void OnInit()
    {
        base.OnInit();
        this.OnSystemInit();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The base hook runs first and the system-specific teardown second; the same order holds
        // for every forwarded hook.
        this.OnSystemDestroy();
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        this.OnSystemUpdate(deltaTime);
    }

    protected override void OnFixedUpdate(float deltaTime)
    {
        base.OnFixedUpdate(deltaTime);
        this.OnSystemFixedUpdate(deltaTime);
    }

    protected override void OnLateUpdate(float deltaTime)
    {
        base.OnLateUpdate(deltaTime);
        this.OnSystemLateUpdate(deltaTime);
    }

    public void OnLevelGoingUnload()
    {
        this.OnSystemLevelGoingUnload();
    }

    public void OnLevelWasLoaded(int levelId)
    {
        this.OnSystemLevelWasLoaded(levelId);
    }

    public void OnApplicationFocus(bool focus)
    {
        this.OnSystemApplicationFocus(focus);
    }

    protected virtual void OnSystemInit()
    { }

    protected virtual void OnSystemDestroy()
    { }

    protected virtual void OnSystemUpdate(float deltaTime)
    { }

    protected virtual void OnSystemFixedUpdate(float deltaTime)
    { }

    protected virtual void OnSystemLateUpdate(float deltaTime)
    { }

    protected virtual void OnSystemLevelGoingUnload()
    { }

    protected virtual void OnSystemLevelWasLoaded(int levelId)
    { }

    protected virtual void OnSystemApplicationFocus(bool focus)
    { }
}
