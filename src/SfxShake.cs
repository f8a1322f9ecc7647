/*
 * On start, calls ExplosionShake on the local player's controller when the effect is within 20
 * units; with no player it logs an error.
 */
using CaltaTix.Legion;
using UnityEngine;

public class SfxShake : MonoBehaviour
{
    public float Distance = 10.0f;
    void Start()
    {
        NetworkPlayer player = Utilities.GetCurrentPlayerController();
        if (player == null)
        {
            Debug.LogError("player is null");
            return;
        }
        float distance = Vector3.Distance(player._fps.transform.position, transform.position);
        if(distance <= 20)
            player._fps.ExplosionShake();
    }
}
