/*
 * Shows one GameObject per round on a belt: each shot hides the round at the given index, and a
 * reload shows them all again three seconds after it starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponAmmunitionBelt : MonoBehaviour
{
    public List<GameObject> RoundsList;

    public void Reset()
    {
        foreach (GameObject rounde in RoundsList)
        {
            if (rounde != null)
            {
                rounde.gameObject.SetActive(true);
            }
        }
    }

    public void StateRound(int index, bool state)
    {
        // Out-of-range indices are ignored, so shots beyond the belt's length change nothing.
        if (index >= RoundsList.Count || index < 0)
        {
            return;
        }

        RoundsList[index].gameObject.SetActive(state);
    }

    public void OnShoot(int ammo = 0)
    {
        StateRound(ammo, false);
    }

    public void OnReloadStart()
    {
        Invoke("OnReload", 3f);
    }

    public void OnReload()
    {
        Reset();
    }
}
