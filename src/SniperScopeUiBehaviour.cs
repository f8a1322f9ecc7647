using UnityEngine;

/// <summary>
/// Sniper scope overlays of the battle HUD: one child per scope, named by its scope ID. Only the
/// scope of the zoomed weapon is shown; Shoot plays the recoil animation of the shown scope.
/// </summary>
public class SniperScopeUiBehaviour : MonoBehaviour
{
    private GameObject _currentScope;

    public void StateScopeById(string scopeId, bool state)
    {
        _currentScope = null;
        foreach (Transform child in transform)
        {
            bool show = state && child.name == scopeId;
            child.gameObject.SetActive(show);
            if (show)
            {
                _currentScope = child.gameObject;
            }
        }
    }

    public void Shoot()
    {
        if (_currentScope == null)
        {
            return;
        }
        Animation recoil = _currentScope.GetComponent<Animation>();
        if (recoil != null)
        {
            recoil.Stop();
            recoil.Play();
        }
    }
}
