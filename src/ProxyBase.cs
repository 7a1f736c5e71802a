/*
 * Base for the proxy singletons: each proxy carries its EPROXYTYPE and registers listeners once on
 * construction. End releases them once through the _listenerAdded flag.
 */
using System;
using UnityEngine;
using UnityFramework;

public class ProxyBase : IDisposable
{
    protected EPROXYTYPE _proxyType;
    protected bool _listenerAdded;

    private ProxyBase()
    {
    }

    /// <summary>
    /// Init runs inside this base constructor, so overrides of Init and AddListener execute before
    /// any derived constructor body.
    /// </summary>
    protected ProxyBase(EPROXYTYPE proxyType)
    {
        _proxyType = proxyType;
        Init();
    }

    public EPROXYTYPE ProxyType
    {
        get
        {
            return _proxyType;
        }
    }

    protected virtual void Init()
    {
        AddListenerOnce();
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// _listenerAdded keeps AddListener and ReleaseListener strictly paired, so repeated calls do
    /// nothing.
    /// </summary>
    private void AddListenerOnce()
    {
        if (!_listenerAdded)
        {
            AddListener();
            _listenerAdded = true;
        }
    }

    private void RemoveListenerOnce()
    {
        if (_listenerAdded)
        {
            ReleaseListener();
            _listenerAdded = false;
        }
    }

    protected virtual void AddListener()
    {

    }

    protected virtual void ReleaseListener()
    {
    }

    protected virtual void End()
    {
        RemoveListenerOnce();
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
