/*
 * Melee weapon whose attack fires an Animator trigger named at random from SwigAnimationList, or
 * the one at _counterAttackAnimation for a special attack.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponMeleeBehaviour : WeaponBehaviour
{
    [Header("List of attack animation name")]
    public List<string> SwigAnimationList = new List<string>();

    [Header("Animation index of special attack from list")]
    public int _counterAttackAnimation = 3;

    public override void PlayShootAnimation(bool specialAttack = false)
    {
        AnimationRoot.SetTrigger(SwigAnimationList[specialAttack ? _counterAttackAnimation : Random.Range(0, SwigAnimationList.Count)]);
    }
}
