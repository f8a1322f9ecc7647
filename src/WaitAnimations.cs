using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that wait for an animator's states, for StartCoroutine. A state that was just
/// triggered may need a frame or two to start; one that has not started after MaxEnterSeconds is
/// not waited for.
/// </summary>
public static class WaitAnimations
{
    public const float MaxEnterSeconds = 1f;

    /// <summary>
    /// Waits until the layer has played stateName up to normalizedTime (0.95 is 95 %), or has left
    /// it.
    /// </summary>
    public static IEnumerator WaitForEndAnimationState(Animator animator, string stateName, int layer, float normalizedTime)
    {
        yield return WaitForState(animator, stateName, layer);
        while (animator != null)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
            if (!info.IsName(stateName) || info.normalizedTime >= normalizedTime)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits until the state the layer plays now has played once through, or has changed.
    /// </summary>
    public static IEnumerator WaitForEndAnimation(Animator animator, int layer)
    {
        if (animator == null)
        {
            yield break;
        }
        int state = animator.GetCurrentAnimatorStateInfo(layer).fullPathHash;
        while (animator != null)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
            if (info.fullPathHash != state || info.normalizedTime >= 1f)
            {
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Waits until the layer plays stateName, then for the rest of that state's length in
    /// seconds.
    /// </summary>
    public static IEnumerator WaitForEndAnimationLength(Animator animator, string stateName, int layer)
    {
        yield return WaitForState(animator, stateName, layer);
        if (animator == null)
        {
            yield break;
        }
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
        if (info.IsName(stateName))
        {
            float speed = info.speed > 0f ? info.speed : 1f;
            float seconds = info.length * (1f - Mathf.Repeat(info.normalizedTime, 1f)) / speed;
            yield return new WaitForSeconds(seconds);
        }
    }

    /// <summary>
    /// Length in seconds of the state the layer plays now.
    /// </summary>
    public static float GetAnimationLength(Animator animator, int layer)
    {
        if (animator == null)
        {
            return 0f;
        }
        return animator.GetCurrentAnimatorStateInfo(layer).length;
    }

    private static IEnumerator WaitForState(Animator animator, string stateName, int layer)
    {
        float giveUpTime = Time.time + MaxEnterSeconds;
        while (animator != null && !animator.GetCurrentAnimatorStateInfo(layer).IsName(stateName) && Time.time < giveUpTime)
        {
            yield return null;
        }
    }
}
