/*
 * A single notification window. It waits TimeBeforeFade seconds after Start, then over TimeToFade
 * seconds fades all child renderers and shrinks its preferred layout height in the same
 * proportion. After that it tells MainMenuUiNotify and destroys itself. For example, with
 * TimeToFade 3, 1.5 s into the fade gives alpha 0.5 and half the height.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiNotifyWindow : MonoBehaviour
{
    private MainMenuUiNotify _notifyMessage;

    public Text MessageText;
    public Image IconImage;

    public float TimeToFade = 3f;
    public float TimeBeforeFade = 3f;

    private float _fadeTimer;

    private float _startTime;

    private float _height;

    private CanvasRenderer[] _renderers;

    private LayoutElement _layoutElement;

    private void Awake()
    {
        // The countdown starts at the full fade time, which makes alpha begin at 1.
        _fadeTimer = TimeToFade;
        // Includes inactive children, so a hidden icon is faded too.
        _renderers = GetComponentsInChildren<CanvasRenderer>(true);
        _layoutElement = GetComponent<LayoutElement>();
    }

    public void Start()
    {
        _notifyMessage = FindObjectOfType<MainMenuUiNotify>();

        if (_notifyMessage == null)
        {
            throw new System.NullReferenceException("Notify message controller is empty");
        }

        _startTime = Time.time;

        // The full height is taken in Start and used as the base for shrinking.
        _height = _layoutElement.preferredHeight;
    }

    public void SetupMessage(string message, Sprite icon = null)
    {
        MessageText.text = message;

        if (icon == null)
        {
            this.IconImage.gameObject.SetActive(false);
        }
        else
        {
            this.IconImage.sprite = icon;
        }
    }

    void Update()
    {
        // The fade clock starts only after the delay has passed since Start.
        if (Time.time - _startTime < TimeBeforeFade)
        {
            return;
        }

        if (_fadeTimer > 0)
        {
            _fadeTimer -= Time.deltaTime;
        }
        else
        {
            // Unregisters before destruction so the controller can hide its root when this was the
            // last window.
            _notifyMessage.OnDestroyWindow(this);

            Destroy(gameObject);

            return;
        }

        var alpha = _fadeTimer / TimeToFade;

        SetTransparent(alpha);

        _layoutElement.preferredHeight = _height * alpha;
    }

    private void SetTransparent(float alpha)
    {
        foreach (var render in _renderers)
        {
            render.SetAlpha(alpha);
        }
    }
}
