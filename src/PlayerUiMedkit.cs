/*
 * Drives the medkit button. It finds the medkit controller once a player controller exists. Each
 * frame it then asks the controller whether the button is usable, whether the player is in a
 * critical state and how far a reload has got. Usable, Reloading and Highlight react only to
 * changes, toggling the button, swapping the reload widgets with the icon, and setting an animator
 * flag. Animation triggers fire when the panel is enabled, when an item is used and when a reload
 * completes.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiMedkit : MonoBehaviour
{
    private MedKitController _medKitController;

    public Animator _animator;

    public Button _MedkitButton;
    public Text _reloadText;
    public Image _reloadWidget;

    public Image _medkitIcon;

    private bool _highlight;
    private bool _usable = true;
    /// <summary>
    /// Starts as true, so the assignment of false in Start counts as a change and hides the reload
    /// widgets at launch.
    /// </summary>
    private bool _reloading = true;

    private bool Usable
    {
        get { return _usable; }
        set
        {
            // The change handlers run only when the value differs, so the same value set every
            // frame does not repeat the SetActive calls.
            if (_usable == value) return;
            _usable = value;
            OnUsableStateChange(_usable);
        }
    }

    private bool Reloading
    {
        get { return _reloading; }
        set
        {
            if (_reloading == value) return;
            _reloading = value;
            OnReloadStateChange(_reloading);
        }
    }

    private bool Highlight
    {
        get { return _highlight; }
        set
        {
            if (_highlight == value) return;
            _highlight = value;
            OnHighlightStateChanged(_highlight);
        }
    }

    private void Start()
    {
        Reloading = false;
    }

    private void OnEnable()
    {
        if (_medKitController == null)
        {
            // If Initialize was not called beforehand, the controller is searched for on enable.
            StartCoroutine(SearchMedkitControllerEnumerator());
        }

        PlayUseAnimation();
    }

    public void Initialize(MedKitController medKitController)
    {
        _medKitController = medKitController;
    }

    private IEnumerator SearchMedkitControllerEnumerator()
    {
        // Waits one frame at a time until a current player controller exists, then passes its _fps
        // and this UI to the controller it found.
        while (CaltaTix.Legion.Utilities.GetCurrentPlayerController() == null)
        {
            yield return null;
        }
        _medKitController = FindObjectOfType<MedKitController>();
        if (_medKitController != null)
            _medKitController.Initial(CaltaTix.Legion.Utilities.GetCurrentPlayerController()._fps, this);
    }

    private void OnUsableStateChange(bool isUsable)
    {
        _MedkitButton.gameObject.SetActive(isUsable);
    }

    private void OnReloadStateChange(bool isReloading)
    {
        _reloadText.gameObject.SetActive(isReloading);
        _reloadWidget.gameObject.SetActive(isReloading);
        _medkitIcon.gameObject.SetActive(!isReloading);
    }

    private void OnHighlightStateChanged(bool isHighlight)
    {
        if (_animator != null)
        {
            _animator.SetBool("Highlight", isHighlight);
        }
    }

    private void Update()
    {
        if (_medKitController == null)
        {
            return;
        }

        var usable = _medKitController.CanUseButton();

        Usable = usable;
        // While the button is unusable, the highlight and reload state keep their last values.
        if (!Usable)
        {
            return;
        }

        UpdateHighlight();
        UpdateReloading();
    }

    private void UpdateHighlight()
    {
        // Highlights only when the player is critical and no reload is running. Reloading here
        // still holds the previous frame's value, because UpdateReloading runs afterwards.
        Highlight = _medKitController.IsPlayerCriticalState() && !Reloading;
    }

    private void UpdateReloading()
    {
        Reloading = _medKitController.IsReloading();
        if (Reloading)
        {
            // The fill shrinks as the reload progresses: if GetReloadProcent returns a fraction
            // from 0 to 1, 0.25 leaves a fill of 0.75.
            _reloadWidget.fillAmount = 1f - _medKitController.GetReloadProcent();
            // Formats the remaining time the same way whatever the device's locale.
            _reloadText.text = _medKitController.GetReloadTime().ToString(CultureInfo.InvariantCulture);
        }
    }

    public void OnUseItem()
    {
        PlayUseAnimation();
    }

    private void PlayUseAnimation()
    {
        if (_animator == null)
        {
            return;
        }

        _animator.SetTrigger("UseItem");
    }

    public void OnReloadCompleted() {

        if (_animator == null)
        {
            return;
        }

        _animator.SetTrigger("ReloadCompleted");
    }
}
