using UnityEngine;

/// <summary>
/// The collider of the player's body after death, kept on the child "DeadCollider" of the player.
/// Disable switches it off when the player is reset for a new life.
/// </summary>
public class DeadCollider
{
    public const string CHILD_NAME = "DeadCollider";

    private readonly Collider _collider;

    public DeadCollider(GameObject player)
    {
        Transform child = player.transform.Find(CHILD_NAME);
        if (child != null)
        {
            _collider = child.GetComponent<Collider>();
        }
    }

    public void Disable()
    {
        if (_collider != null)
        {
            _collider.enabled = false;
        }
    }
}
