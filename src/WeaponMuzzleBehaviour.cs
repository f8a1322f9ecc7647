/*
 * Muzzle flashes as timed GameObjects: FireMuzzle shows a muzzle root and stamps the time, and
 * UpdateMuzzle hides it once MuzzleFlareMaxTime has passed. WeaponMuzzleBehaviour owns a list of
 * these serializable entries: Setup starts and hides them, OnEnable hides them, Update ticks each
 * one every frame, and GetMuzzleEffect finds one by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeaponMuzzle
{
    public WeaponMuzzleType _muzzleType;

    public GameObject _muzzleRoot;

    protected const float MuzzleFlareMaxTime = 0.1f;
    protected float MuzzleTime = 0.0f;
    
    /// <summary>
    /// WeaponMuzzle is not a MonoBehaviour, so Unity never calls OnEnable or Start here; the owning
    /// behaviour must.
    /// </summary>
    public void OnEnable()
    {
        Reset();
    }

    public void Start()
    {
        Reset();
    }

    public void FireMuzzle()
    {
        if (_muzzleRoot != null)
        {
            _muzzleRoot.gameObject.SetActive(true);
        }

        MuzzleTime = Time.time;
    }

    /// <summary>
    /// Fired at 2.00 s, the flash hides on the first update after 2.10 s.
    /// </summary>
    public void UpdateMuzzle()
    {
        if ((Time.time - MuzzleTime) <= MuzzleFlareMaxTime)
        {
            return;
        }

        Reset();
    }

    public void Reset()
    {
        if (_muzzleRoot != null)
        {
            _muzzleRoot.gameObject.SetActive(false);
        }
    }
}

public class WeaponMuzzleBehaviour : MonoBehaviour
{
    public List<WeaponMuzzle> MuzzleEffects;

    private WeaponBehaviour _weapon;

    public virtual void Setup(WeaponBehaviour weapon)
    {
        _weapon = weapon;
        InitMuzzles();
    }

    private void OnEnable()
    {
        ResetMuzles();
    }

    private void Update()
    {
        UpdateMuzzles();
    }

    private void ResetMuzles()
    {
        for (int i = 0; i < MuzzleEffects.Count; i++)
        {
            WeaponMuzzle muzzleEffect = MuzzleEffects[i];
            muzzleEffect.Reset();
        }
    }

    private void UpdateMuzzles()
    {
        for (int i = 0; i < MuzzleEffects.Count; i++)
        {
            WeaponMuzzle muzzleEffect = MuzzleEffects[i];
            muzzleEffect.UpdateMuzzle();
        }
    }

    protected void InitMuzzles()
    {
        for (int i = 0; i < MuzzleEffects.Count; i++)
        {
            WeaponMuzzle muzzleEffect = MuzzleEffects[i];
            muzzleEffect.Start();
        }

        HideAllEffects();
    }

    public void HideAllEffects()
    {
        for (int i = 0; i < MuzzleEffects.Count; i++)
        {
            WeaponMuzzle muzzleEffect = MuzzleEffects[i];
            if (muzzleEffect._muzzleRoot != null)
            {
                muzzleEffect._muzzleRoot.gameObject.SetActive(false);
            }
        }
    }
    

    /// <summary>
    /// Returns the first entry of the given type and throws when none matches.
    /// </summary>
    public WeaponMuzzle GetMuzzleEffect(WeaponMuzzleType type)
    {
        for (int i = 0; i < MuzzleEffects.Count; i++)
        {
            WeaponMuzzle muzzleEffect = MuzzleEffects[i];
            if (muzzleEffect._muzzleType == type)
            {
                return muzzleEffect;
            }
        }

        throw new InvalidOperationException("No muzzle found for " + type);
    }
}
