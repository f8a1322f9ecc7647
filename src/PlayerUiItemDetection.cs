/*
 * Shows a pickup prompt for the weapon an item detector currently sees, or a bomb action prompt in
 * its place. Unless the bomb prompt is on, Update shows the panel only while the detector reports
 * an item, and redraws it when the detected weapon profile changes. OnCallPickUp sends a button
 * press either to OnBombActionClick or to the detector's PickUp. SetItemDetector must therefore be
 * called before a pickup outside bomb mode.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiItemDetection : LegionBehaviour
{
    public GameObject WeaponDetectPanel;
    public Image WeaponImage;
    public Text WeaponName;

    private ItemDetector _itemDetector;
    private WeaponProfile _profile;
    private string _originalOwnerName;

    [SerializeField]
    private Sprite _bombSprite;

    public bool IsBombActionEnable { get; set; }

    /// <summary>
    /// Starts with an empty handler, so invoking the event never hits a null delegate.
    /// </summary>
    public event Action OnBombActionClick = () => { };

    private void Update()
    {
        if (!IsBombActionEnable)
        {
            if (_itemDetector == null)
            {
                WeaponDetectPanel.SetActive(false);
            }
            else
            {
                var detected = _itemDetector.IsAnyItemDetected;
                WeaponDetectPanel.SetActive(detected);
                if (detected)
                {
                    var weapon = _itemDetector.RecentlyFoundWeapon;
                    var profile = weapon.Weapon;
                    // The shown profile is cached so the name and sprite are rebuilt only when the
                    // weapon changes. Clearing it when nothing is detected forces a redraw next
                    // time.
                    if (_profile != profile)
                    {
                        SetDetectedWeapon(profile);
                    }
                }
                else
                {
                    _profile = null;
                }
            }
        }
    }

    public void ShowBombAction()
    {
        IsBombActionEnable = true;
        // Clears the cached profile so the weapon prompt is redrawn after the bomb prompt is
        // hidden.
        _profile = null;
        WeaponImage.sprite = _bombSprite;
        WeaponName.text = string.Empty;
        WeaponDetectPanel.SetActive(true);
    }

    public void HideBombAction()
    {
        WeaponDetectPanel.SetActive(false);
        IsBombActionEnable = false;
    }

    private void SetDetectedWeapon(WeaponProfile detected)
    {
        if (detected == null)
        {
            throw new ArgumentNullException("detected weapon");
        }

        _profile = detected;
        var weapon = CoreModel.StaticGameData.GetWeapon(detected.Id);
        var color = Utilities.GetRichWeaponColor(CoreModel, weapon.Id);
        WeaponImage.sprite = ViewSettings.GetWeaponViewDataById(detected.Id).WeaponShopSprite;
        // Joins the owner name, a possessive 's only when the system language is English, the
        // string from GetRichWeaponColor, the localized weapon name and a closing </color> tag.
        WeaponName.text = detected.OriginalOwnerName + (Application.systemLanguage == SystemLanguage.English ? "'s" : string.Empty) + " " + color + I2.Loc.ScriptLocalization.Get("Weapons/WeaponName" + weapon.Name) +
                          "</color>";
    }

    public void OnCallPickUp()
    {
        if (IsBombActionEnable)
        {
            OnBombActionClick();
        }
        else
        {
            if (_itemDetector == null)
            {
                throw new InvalidOperationException("No item detector found.");
            }

            _itemDetector.PickUp();
        }
    }

    public void SetItemDetector(ItemDetector detector)
    {
        _itemDetector = detector;
    }
}
