using UnityEngine;

/// <summary>
/// Minimap of the local player: hidden while dead, shown again on respawn.
/// </summary>
public class PlayerMinimap : MonoBehaviour
{
    [SerializeField]
    private GameObject _minimapRoot;

    public void OnDeath()
    {
        SetVisible(false);
    }

    public void OnRespawn()
    {
        SetVisible(true);
    }

    private void SetVisible(bool visible)
    {
        if (_minimapRoot != null)
        {
            _minimapRoot.SetActive(visible);
        }
    }
}
