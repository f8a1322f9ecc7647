/*
 * Tracks a grenade throw on the Animator's base layer. Launch fires the throw trigger, and
 * IsRunnning stays true from then until the "Throw" state has been entered and left.
 */
using UnityEngine;

public class GrenadeThrowBehaviour : MonoBehaviour
{
    private Animator animator;

    public bool ThrowGrenade { get; private set; }

    public bool IsRunnning { get; private set; }

    private bool launchPending;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        bool inThrow = animator.GetCurrentAnimatorStateInfo(0).IsName("Throw")
            || animator.GetNextAnimatorStateInfo(0).IsName("Throw");
        if (inThrow)
        {
            launchPending = false;
        }
        IsRunnning = inThrow || launchPending;
    }

    public void Launch()
    {
        IsRunnning = true;
        launchPending = true;
        ThrowGrenade = false;
        animator.SetTrigger("throw_trigger");
    }

    /// <summary>
    /// ThrowGrenade stays false from Launch until this runs.
    /// </summary>
    private void OnThrow()
    {
        ThrowGrenade = true;
    }
}
