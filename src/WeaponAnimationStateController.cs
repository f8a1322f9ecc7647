/*
 * Polls the animator every physics step and matches the playing base-layer state by name against
 * the configured entries. It plays the matched entry's sound once each time the matched entry
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponAnimationStateController : MonoBehaviour
{
    private PW_AudioSys _audioSystem;

    public Animator Animator;

    public List<WeaponAnimationState> States;

    public WeaponAnimationState CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            if (value == null) return;
            // Assigning the same entry again is ignored, so a state that keeps playing triggers
            // its action only once. An unlisted state keeps the old entry, so returning to that
            // entry does not retrigger it.
            if (_currentState == value) return;

            _currentState = value;

            OnStateChanged();
        }
    }
    private WeaponAnimationState _currentState;

    void Start()
    {
        _audioSystem = FindObjectOfType<PW_AudioSys>();
    }

    void FixedUpdate()
    {
        AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo(0);
        foreach (WeaponAnimationState state in States)
        {
            // The first listed entry whose name matches wins.
            if (info.IsName(state._name))
            {
                CurrentState = state;
                break;
            }
        }
    }

    void OnStateChanged()
    {
        WeaponAnimationState state = CurrentState;
        switch (state.Action)
        {
            case WeaponAnimationStateAction.PlaySound:
                {
                    if(state._audioClipAction != null && _audioSystem !=null)
                    {
                        _audioSystem.Play(state._audioClipAction, transform, 1, 1, true, false, false);
                    }
                    break;
                }
        }
    }

    public WeaponAnimationState GetCurrentState()
    {
        return CurrentState;
    }
}
