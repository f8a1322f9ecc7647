/*
 * Applies area damage once when the effect starts: each networked player whose active body is in
 * range and line of sight gets a hit report, and every registered destructible gets its share.
 * Damage is full within fullDamageRadius and falls to zero over the next faloffRadius along a
 * curve set by nonlinearEffect, using the weapon template looked up from weaponId in Awake.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using System;
using UnityEngine;

public class SfxDamageShare : LegionBehaviour
{
    public int weaponId;
    public float faloffRadius = 3;
    public float blastPower = 70;
    public float nonlinearEffect = 1;
    public float fullDamageRadius = 2;
    public LayerMask _checkCollidersLayerMask;

    private PhotonView _photonView;
    private WeaponTemplate _weapon;

    private void Awake()
    {
        _photonView = GetComponent<PhotonView>();
        _weapon = CoreModel.StaticGameData.GetWeapon(weaponId);
    }

    void Start()
    {
        DoDamage();
    }

    void DoDamage()
    {
        foreach (NetworkPlayer player in NetworkPlayer.PlayerList)
        {
            Transform playerBody = FindPlayerTransform(player);
            // Allies of the local player are skipped unless locally owned, so the local player's
            // own character is still hit.
            if (playerBody == null || NotInBlastRange(playerBody) || (player.IsAllyOfLocalPlayer() && !player.NetworkView.isMine))
                continue;

            float damage = CalculateDamage(playerBody);
            player.OnHit(_weapon.Id, (int)damage, playerBody, transform.position, player.transform.position - transform.position, _photonView.viewID, false);

            PhotonView view = player.NetworkView;
            // Only the locally owned player also gets SetDirtness.
            if (view.isMine && player._fps != null)
            {
                player._fps.SetDirtness(10);
            }
        }

        // Destructibles skip the range and sight test; any damage above 0.1 counts.
        foreach (var target in DestructibleBaseBehaviour.DestructibleList)
        {
            float damage = CalculateDamage(target.transform);
            if (damage > 0.1f)
            {
                target.DamagEvent(damage);
            }

        }
    }

    void DoDamageLocal()
    {
        foreach (var target in CaltaTix.Legion.Tutorial.TutorialTarget.TargetList)
        {
            float damage = CalculateDamage(target.transform);
            if (damage > 0.1f)
            {
                target.SendMessage("Damage", new object[] { target.transform.position - transform.position, (int)damage }, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    Transform FindPlayerTransform(NetworkPlayer player)
    {
        // The first active child is taken as the player's body; with none the player is skipped.
        foreach (Transform t in player.transform)
        {
            if (t.gameObject.GetActive())
            {
                return t;
            }
        }

        return null;
    }

    bool NotInBlastRange(Transform target)
    {
        if ((target.position - transform.position).magnitude > faloffRadius + fullDamageRadius)
        {
            return true;
        }

        // The ray starts one unit above the blast, aiming one unit higher for non-player targets;
        // no hit counts as in range, a hit on anything but the target or its children blocks
        // damage.
        Vector3 sourcePosition = transform.position + Vector3.up;
        Vector3 direction = target.position - sourcePosition + (target.tag.Equals("Player") ? Vector3.zero : Vector3.up);
        RaycastHit hitInfo = new RaycastHit();
        Physics.Raycast(sourcePosition, direction, out hitInfo, 1000, _checkCollidersLayerMask);
        Collider aCollider = hitInfo.collider;
        if (aCollider == null)
        {
            return false;
        }

        bool notHitTarget = !(aCollider.transform.IsChildOf(target) || aCollider == target);
        return notHitTarget;
    }

    float CalculateDamage(Transform target)
    {
        float distance = (target.position - transform.position).magnitude;
        float maxDamage = (int)_weapon.Damage;

        if (distance <= fullDamageRadius)
        {
            return maxDamage;
        }

        if (distance > fullDamageRadius + faloffRadius)
        {
            return 0f;
        }

        // E.g. full radius 2, falloff 3, exponent 1, damage 100 at distance 3.5 give 100 * (1 -
        // 1.5/3) = 50.
        return maxDamage * (float)Math.Pow((1f - (distance - fullDamageRadius) / faloffRadius), nonlinearEffect);
    }
}
