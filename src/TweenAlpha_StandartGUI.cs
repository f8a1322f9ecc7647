using UnityEngine;

/// <summary>
/// Fades a uGUI panel: the CanvasGroup on this object goes from From to To alpha over Duration
/// seconds of unscaled time, so it also runs while the game is paused; the group is added when
/// missing. Reset starts the fade again.
/// </summary>
public class TweenAlpha_StandartGUI : MonoBehaviour
{
    [Range(0f, 1f)] public float From = 0f;
    [Range(0f, 1f)] public float To = 1f;
    public float Duration = 0.3f;

    private CanvasGroup _canvasGroup;
    private float _elapsed;

    private CanvasGroup Group
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return _canvasGroup;
        }
    }

    public void Reset()
    {
        _elapsed = 0f;
        Group.alpha = From;
        enabled = true;
    }

    private void Update()
    {
        _elapsed += Time.unscaledDeltaTime;
        float progress = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
        Group.alpha = Mathf.Lerp(From, To, progress);
        if (progress >= 1f)
        {
            enabled = false;
        }
    }
}
