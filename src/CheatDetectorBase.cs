/*
 * Base for per-player cheat detectors: it stores the checked and local players, records once
 * whether they are equal, and subscribes its own handler so that invoking OnDetected marks the
 * detector as detected.
 */
using System;
using UnityEngine;

public abstract class CheatDetectorBase
{
    public Action OnDetected;
    protected NetworkPlayer _checkedPlayer;
    protected NetworkPlayer _localPlayer;
    private bool _isLocalPlayer;
    private bool _isDetected;
    public bool IsDetected
    {
        get { return _isDetected; }
        protected set { _isDetected = value; }
    }

    public abstract void Update();

    protected CheatDetectorBase(NetworkPlayer checkedPlayer, NetworkPlayer localPlayer)
    {
        _checkedPlayer = checkedPlayer;
        _localPlayer = localPlayer;
        // Computed once here; IsLocalPlayer returns this stored value.
        _isLocalPlayer = checkedPlayer.Equals(localPlayer);
        OnDetected += onDetected;
    }

    private void onDetected()
    {
        IsDetected = true;
    }

    protected bool IsLocalPlayer()
    {
        return _isLocalPlayer;
    }
}
