/*
 * Inspector data for a gadget: its UI sprite, its third-person prefab and a list of per-weapon aim
 * positions, each a weapon name with an offset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CaltaTix.Legion.Gatgets
{
  public class GatgetSettings : MonoBehaviour
  {
    [Header("Sprite")]
    public Sprite Sprite;
    [Header("Mesh")]
    public GameObject ThirdPersonPrefab;
    public List<WeaponGadgetAimPosition> WeaponGadgetAimPositions;
  }
}

[System.Serializable]
[System.Obsolete]
public class WeaponGadgetAimPosition {
  public string _weaponName;
  public Vector3 _aimPosition;
}
