using UnityEngine;

/// <summary>
/// Ragdoll of a third-person body. While disabled the animator drives the body and the body parts
/// are kinematic; EnableRagdoll hands the parts to physics and stops the animator.
/// </summary>
public class RagdollController : MonoBehaviour
{
    private Rigidbody[] _bodies;
    private Animator _animator;

    private void Awake()
    {
        _bodies = GetComponentsInChildren<Rigidbody>();
        _animator = GetComponent<Animator>();
    }

    public void EnableRagdoll()
    {
        SetRagdoll(true);
    }

    public void DisableRagdoll()
    {
        SetRagdoll(false);
    }

    private void SetRagdoll(bool state)
    {
        if (_bodies == null)
        {
            Awake();
        }
        foreach (Rigidbody body in _bodies)
        {
            body.isKinematic = !state;
            if (!state)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
        if (_animator != null)
        {
            _animator.enabled = !state;
        }
    }
}
