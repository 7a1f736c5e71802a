using System;
using UnityEngine;
using UnityFramework;

public class ProxyBase : IDisposable
{
    protected EPROXYTYPE _proxyType;
    protected bool _addListener;

    private ProxyBase()
    {
    }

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
        AddListenering();
    }

    public virtual void Update()
    {
    }

    private void AddListenering()
    {
        if (!_addListener)
        {
            AddListener();
            _addListener = true;
        }
    }

    private void RemoveListenering()
    {
        if (_addListener)
        {
            ReleaseListener();
            _addListener = false;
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
        RemoveListenering();
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
