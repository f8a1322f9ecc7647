/*
 * Runs the in-game display for the current weapon, the grenade, the autoshoot state and a screen
 * dirt overlay. SetInformation redraws the weapon panel from the values passed to it. Dirt is a
 * timer that SetDirtness and AddDirtness raise and that Update counts down each frame, with the
 * overlay alpha following the timer. Dirt calls do nothing when full-screen effects are off in the
 * game settings, and in that case Start hides the overlay. The class also exposes the progress
 * bar, the bomb icon and the popup message to other code.
 */
using System.Linq;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUi : LegionBehaviour
{
    public Image weaponImage;
    public Image GrenadeIcon;
    public Image Autoshoot;
    public Text weaponNameTextField;
    public Text weaponAmmoTextField;
    public Text weaponClipsTextField;
    public Text weaponDurabilityTextField;
    public GameObject slash;
    public Image Dirtness;
    /// <summary>
    /// Seconds of dirt left, kept within 0 to 5. The overlay is fully opaque while the value is
    /// above 1 and fades over the last second.
    /// </summary>
    private float DirtnessTime;

    [Header("Resources")] public Sprite AutoshootOn;
    public Sprite AutoshootOff;
    public Sprite IconRemoteController;

    /// <summary>
    /// Reused builders for the ammo and clip numbers. They are created in Awake, so SetInformation
    /// must not run before Awake.
    /// </summary>
    private LeaklessString _ammoString;
    private LeaklessString _clipCountString;

    [SerializeField]
    private ProgressBarBehaviour _progressBar;

    [SerializeField]
    private GameObject _hasBombIcon;

    [SerializeField]
    private PopupMessageBehaviour _popupMessage;

    public ProgressBarBehaviour ProgressBar
    {
        get { return _progressBar; }
    }

    public GameObject HasBombIcon
    {
        get { return _hasBombIcon; }
    }

    public PopupMessageBehaviour PopupMessage
    {
        get { return _popupMessage; }
    }

    private void Awake()
    {
        _ammoString = new LeaklessString();
        _clipCountString = new LeaklessString();
    }

    public void SetInformation(
        CaltaTix.Legion.Dom.WeaponCategory weaponCategory,
        Sprite weaponSprite,
        string name,
        int ammo,
        int clips,
        float durability)
    {
        weaponImage.sprite = weaponSprite;

        weaponNameTextField.text = name;
        weaponAmmoTextField.text = _ammoString.Clear().Append(ammo).ToString();
        // A clip count of -1 shows an infinity sign instead of a number.
        weaponClipsTextField.text = clips == -1
            ? "∞"
            : _clipCountString.Clear().Append(clips).ToString();
        // Durability runs from 1 (white) to 0 (red). The percent label is hidden at full
        // durability; 0.421 shows as 43 %.
        weaponImage.color = Color.Lerp(Color.red, Color.white, durability);
        weaponDurabilityTextField.color = Color.Lerp(Color.red, Color.white, durability);
        weaponDurabilityTextField.text = durability < 1 ? Mathf.CeilToInt(durability * 100) + " %" : string.Empty;
        weaponAmmoTextField.color = ammo == 0 ? Color.red : Color.white;
        weaponClipsTextField.color = clips == 0 ? Color.red : Color.white;
        // Knives hide the ammo, the clip count and the slash between them.
        weaponAmmoTextField.gameObject.SetActive(!(weaponCategory == CaltaTix.Legion.Dom.WeaponCategory.Knife));
        weaponClipsTextField.gameObject.SetActive(!(weaponCategory == CaltaTix.Legion.Dom.WeaponCategory.Knife));
        slash.gameObject.SetActive(!(weaponCategory == CaltaTix.Legion.Dom.WeaponCategory.Knife));
    }

    public void SetGrenadeIcon(Sprite grenadeSprite)
    {
        GrenadeIcon.sprite = grenadeSprite;
    }

    public void SetDirtness(float dirt = 0f)
    {
        if (!CoreModel.GameSettings.UseFullScreenEffets)
        {
            return;
        }

        // Capped at 5 seconds, e.g. AddDirtness(3) with 4 seconds left gives 5, not 7.
        DirtnessTime = Mathf.Clamp(dirt, 0f, 5f);
    }

    public void AddDirtness(float dirt = 0f)
    {
        if (!CoreModel.GameSettings.UseFullScreenEffets)
        {
            return;
        }

        DirtnessTime = Mathf.Clamp(DirtnessTime + dirt, 0f, 5f);
    }

    void Start()
    {
        if (CoreModel.GameSettings.UseFullScreenEffets)
        {
            // Starts with a transparent overlay, and UpdateDirtness then sets the alpha from the
            // timer.
            Dirtness.color = new Color(Dirtness.color.r, Dirtness.color.g, Dirtness.color.b, 0f);
            this.UpdateDirtness();
        }
        else
        {
            Dirtness.gameObject.SetActive(false);
        }

        _hasBombIcon.SetActive(false);
    }


    void OnEnable()
    {
        // Refreshes the overlay so its alpha matches the timer whenever the display is toggled.
        UpdateDirtness();
    }

    void OnDisable()
    {
        UpdateDirtness();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.U))
        {
            this.SwitchAutoshoot();
        }

        var autoShoot = CoreModel.GameSettings.AutoShoot;
        // The autoshoot icon follows the setting every frame, so changes made elsewhere show up
        // without a call.
        Autoshoot.sprite = autoShoot ? AutoshootOn : AutoshootOff;

        // Once the timer reaches zero the overlay is no longer refreshed; the last UpdateDirtness
        // call has already disabled it.
        if (this.DirtnessTime <= 0)
        {
            return;
        }

        this.DirtnessTime -= Time.deltaTime;
        this.UpdateDirtness();
    }

    void UpdateDirtness()
    {
        // Alpha is the timer clamped to 0 to 1, e.g. 2.5 s left gives 1 and 0.3 s gives 0.3. The
        // Image is disabled at zero.
        this.Dirtness.color = new Color(
            this.Dirtness.color.r, this.Dirtness.color.g, this.Dirtness.color.b,
            Mathf.Clamp(this.DirtnessTime, 0, 1));
        this.Dirtness.enabled = this.DirtnessTime > 0f;
    }

    public void SwitchAutoshoot()
    {
    }
}
