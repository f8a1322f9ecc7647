/*
 * Throwable weapon whose only addition is a grenade prefab reference.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeaponThrowableBehaviour : WeaponBehaviour
{
    [Header("Throw grenade prefab")] public GameObject _grenadePrefab;
}
