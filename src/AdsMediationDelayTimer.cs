using UnityEngine;

/// <summary>
/// The pause after a rewarded ad was asked for: StartTimer starts it, GetCurrentTime gives the
/// whole seconds left (rounded up), 0 or less once it has run out.
/// </summary>
public class AdsMediationDelayTimer : MonoBehaviour
{
    [SerializeField] private int _delaySeconds = 30;

    private float _endTime;

    public void StartTimer()
    {
        _endTime = Time.realtimeSinceStartup + _delaySeconds;
    }

    public int GetCurrentTime()
    {
        return Mathf.CeilToInt(_endTime - Time.realtimeSinceStartup);
    }
}
