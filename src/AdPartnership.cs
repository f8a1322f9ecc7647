/*
 * Base class for ad providers. Awake calls the overridable Initialization. ShowAds stores the
 * completion callback, which OnAdsProcessed invokes once. Subclasses call base.ShowAds first, so
 * the callback is in place when the result arrives.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[Serializable]
public class AdPartnership : MonoBehaviour
{
    [Header("Enabled/Disable this camping")]
    public ObscuredBool _isEnabled = true;

    private Action<UnityEngine.Advertisements.ShowResult> _onCompletedEvent;

    private void Awake()
    {
        Initialization();
    }

    public virtual bool IsInitialized()
    {
        return false;
    }

    public virtual bool ShowAds(AdType _type, Action<UnityEngine.Advertisements.ShowResult> onCompletedEvent)
    {
        _onCompletedEvent = onCompletedEvent;
        return false;
    }

    public bool IsEnabled()
    {
        return _isEnabled;
    }

    public virtual bool IsReady()
    {
        return false;
    }

    protected virtual void OnAdsProcessed(UnityEngine.Advertisements.ShowResult showResult)
    {
        if (_onCompletedEvent != null)
            _onCompletedEvent(showResult);

        // Clearing after the call means a second result with no new ShowAds reaches no one.
        ClearEvents();
    }

    protected void ClearEvents()
    {
        _onCompletedEvent = null;
    }

    protected virtual void Initialization()
    {
    }

}
