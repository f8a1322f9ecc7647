using UnityEngine;

/// <summary>
/// Sits on a personal item's (helmet's) prefab. A helmet may carry a feature for the battle HUD's
/// feature button; ResetFeature readies it for a new life.
/// </summary>
public class PersonalItemBehaviour : MonoBehaviour
{
    [SerializeField] private bool _hasFeature;

    private bool _featureEnabled;

    public void ResetFeature()
    {
        _featureEnabled = _hasFeature;
    }

    public bool IsFeatureEnabled()
    {
        return _featureEnabled;
    }
}
