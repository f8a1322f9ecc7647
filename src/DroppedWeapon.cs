using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

/// <summary>
/// A weapon dropped by a dead player ("DroppedWeaponContainer", instantiated over the network).
/// The dropping player gives it the weapon and a new drop hash; the other players learn both
/// through a buffered RPC. The server knows the hash from the kill message, and a player picks the
/// weapon up by it.
/// </summary>
public class DroppedWeapon : LegionBehaviour
{
    /// <summary>
    /// The dropped weapon as others see it: its template ID, camouflage and original owner.
    /// </summary>
    public WeaponProfile Weapon { get; private set; }

    public string DropHash { get; private set; }

    /// <summary>
    /// Returns the new drop hash.
    /// </summary>
    public string SetProfile(WeaponProfile profile, string ownerName)
    {
        string hash = Guid.NewGuid().ToString("N");
        SetupDrop(hash, profile.Id, profile.Camouflage, ownerName);
        photonView.RPC("SetupDrop", PhotonTargets.OthersBuffered, hash, profile.Id, profile.Camouflage, ownerName);
        return hash;
    }

    /// <summary>
    /// Removes the weapon for every player once it is picked up; its owner destroys the network
    /// object.
    /// </summary>
    public void DestroyItem()
    {
        RemoveDrop();
        photonView.RPC("RemoveDrop", PhotonTargets.Others);
    }

    [PunRPC]
    private void SetupDrop(string hash, int weaponId, int camouflage, string ownerName)
    {
        DropHash = hash;
        Weapon = new WeaponProfile
        {
            Id = weaponId,
            Camouflage = camouflage,
            OriginalOwnerName = ownerName,
            EquippedGatgets = new List<int>(),
            Gatgets = new List<int>(),
            Camouflages = new List<int>()
        };
    }

    [PunRPC]
    private void RemoveDrop()
    {
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
