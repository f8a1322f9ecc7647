/*
 * Component that only stores a PoolGameObject reference for bullet holes.
 */
using UnityEngine;

public class BulletHole : MonoBehaviour
{
    public GameObject PoolGameObject;
}
