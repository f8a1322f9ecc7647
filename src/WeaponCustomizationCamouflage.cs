/*
 * Holds the weapon's chosen camouflage and applies it to the WeaponBehaviour on every assignment.
 * Setup must give it the weapon first, because assigning a camouflage before that throws.
 */
using System;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;

[Serializable]
public class WeaponCustomizationCamouflage
{
    private WeaponBehaviour _weaponBehaviour;
    private CamouflageTemplate _camouflage;


    public CamouflageTemplate Camouflage
    {
        get { return _camouflage; }
        set
        {
            _camouflage = value;
            OnCamoInstalled(_camouflage);
        }
    }

    public void Setup(WeaponBehaviour weapon)
    {
        _weaponBehaviour = weapon;
    }

    private void OnCamoInstalled(CamouflageTemplate newCamo)
    {
        if(_weaponBehaviour == null)
            throw new NullReferenceException("No weapon behaviour");
        _weaponBehaviour.SetCamouflage(newCamo);
    }
}
