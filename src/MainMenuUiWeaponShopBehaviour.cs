/*
 * Runs the main-menu shop panel for weapons, armor, helmets, medkits and throwables. Every frame
 * it reads the entry selected in the sibling MainMenuUiWeaponShopScrollView and refreshes the
 * names, stat sliders, smoothed DPS rating, prices, rent timers, item counts, repair state and the
 * customization buttons that are pinned to the 3D weapon. The 3D model and its stats come from
 * WeaponCustomizationController, and ownership comes from CoreModel.Profile. The slot filter set
 * through SetSeletedSlotFilter decides which refresh branches apply. Purchases and repairs go
 * through MainMenuUiShopBehaviour.BuyItemRequest after confirmation dialogs, and their success
 * callbacks rebuild the list through ResetShop and select the affected item again. OnEnable
 * subscribes to profile and weapon-change events, and OnDisable removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inherits the panel behaviour from MainMenuUiPanelBase; ReturnBack is overridden further down so
/// that leaving this panel always lands on the inventory state.
/// </summary>
public class MainMenuUiWeaponShopBehaviour : MainMenuUiPanelBase
{
    public const string LOCALIZATION_WEAPON_NAME = "Weapons/WeaponName";
    public const string LOCALIZATION_WEAPON_DESCRIPTION = "Weapons/WeaponDescription";
    public const string LOCALIZATION_WEAPON_DESCRIPTION_LONG = "Weapons/WeaponDescriptionLong";
    /// <summary>
    /// Passed to Mathf.SmoothDamp as the smooth time, so the displayed DPS reaches a new target in
    /// roughly a tenth of a second.
    /// </summary>
    private const float _dpsSmoothSpeed = 0.1f;
    private const float _slidersSpeed = 0.1f;
    /// <summary>
    /// Receives the gadget slot to open whenever one of the OnCallCustomizationWeaponBy handlers
    /// switches to the customization state.
    /// </summary>
    public MainMenuUiWeaponCustomizationBehaviour _menuUiWeaponCustomizationBehaviour;
    /// <summary>
    /// Supplies the selected kit index that OnCallEquipItem writes the chosen item into.
    /// </summary>
    public MainMenuUiInventoryBehaviour _mainMenuUiInventoryBehaviour;

    /// <summary>
    /// buttons for generating customization menu in WeaponShop menu
    /// </summary>
    public List<CustomizationButton> _customizationButtons;
    
    /// <summary>
    /// Dimmed to half-white while the selected entry has a non-default status, and restored to
    /// white otherwise; it is skipped when not assigned.
    /// </summary>
    public MainMenuBackground _customizationBackground;
    /// <summary>
    /// These four references are resolved in Awake: the first three by a scene-wide search and the
    /// shop behaviour from this GameObject.
    /// </summary>
    private MainMenuUiState _uiStateBehaviour;
    private WeaponCustomizationController _weaponCustomization;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiShopBehaviour _weaponShopBehaviour;
    /// <summary>
    /// Captured from the rating text's color in Start. It is the neutral tint for the rating and
    /// for the stat slider fills.
    /// </summary>
    private Color _dpsDefaultColor;
    /// <summary>
    /// informaation window game object instance
    /// </summary>
    public GameObject _informationWindow;

    /// <summary>
    /// text component for displaing item text
    /// </summary>
    public Text _weaponNameText,
                _weaponTypeText,
                _weaponRatingText,
                _weaponCostText,
                _weaponCostUpText,
                _weaponInformationText,
                _weaponKIllsCount;
    /// <summary>
    /// Driven through the DpsFactor setter, so it moves with the smoothed value rather than jumping
    /// to the target.
    /// </summary>
    public Slider _weaponRatingSlider;

    /// <summary>
    /// root object which include view in shop information about aormor
    /// </summary>
    [Header("Armor desc")]
    public GameObject _armorDesc;

    /// <summary>
    /// root object which include distance and ammo text information
    /// </summary>
    [Header("Distance values")]
    public GameObject _distanceRoot;

    /// <summary>
    /// distance text
    /// </summary>
    public Text _distanceText;

    /// <summary>
    /// root for ammmunitiom component
    /// </summary>
    [Header("Ammo values")]
    public GameObject _ammoRoot;

    /// <summary>
    /// ammo text 
    /// </summary>
    public Text _ammoText;

    /// <summary>
    /// root for additional expiriences
    /// </summary>
    [Header("Additional Expiriences values")]
    public GameObject _additionalExpiriencesRoot;

    /// <summary>
    /// text object which inlude iformation about expirieces form bonus
    /// </summary>
    public Text _additionalExpiriencessText;

    /// <summary>
    /// root for soft additional text object
    /// </summary>
    public GameObject _additionalSoftRoot;

    /// <summary>
    /// text object which include information about additional soft currency bonys profit
    /// </summary>
    public Text _additionalSoftText;

    /// <summary>
    /// root for time text components
    /// </summary>
    [Header("Time values")]
    public GameObject _weaponTimeRoot;

    /// <summary>
    /// text object which include information about time in renting state
    /// </summary>
    public Text _weaponTimeText;

    /// <summary>
    /// bosun button for generate and buy items wuth featurwe coutn more then 1 (like grenadse)
    /// </summary>
    [Header("Count values")]
    public Button _additionalBuy;

    /// <summary>
    /// root of component which include information about count of item
    /// </summary>
    public GameObject _weaponCountRoot;

    /// <summary>
    /// text component which include information about item count
    /// </summary>
    public Text _weaponCountText;

    /// <summary>
    /// additional buy text object for update and generate shop button for  and buy items wuth featurwe coutn more then 1 (like grenadse)
    /// </summary>
    public Text _weaponAdditionalBuyText;
    /// <summary>
    /// Icon and caption of the extra-purchase button, filled only while the filter is Throwable or
    /// Medkit and an offer exists.
    /// </summary>
    public Image _weaponAdditionalBuyImage;
    public Text _weaponAdditionalBuyCountText;

    /// <summary>
    /// currency image for default weapon buy
    /// </summary>
    public Image _weaponCurrencySprite;

    /// <summary>
    /// root for verything for locked weapon which show to user , id he do not have item yet
    /// </summary>
    public RectTransform _WeaponRequaredRectTransform;

    /// <summary>
    /// reference to level text component which contains information about level required to buy this item
    /// </summary>
    public Text _weapomRequredLevelText;

    /// <summary>
    /// rference to imagte component which containg information about requared level to play
    /// </summary>
    public Image _weaponRequaredLevelIco;

    /// <summary>
    /// root for legendary ARX perks image icon components
    /// </summary>
    public RectTransform _skillRect;
    /// <summary>
    /// Each stat group holds two sliders that UpdateSlider treats as a compare pair. The groups are
    /// shown or hidden per slot in UpdateInterface.
    /// </summary>
    public SliderGroup _weaponFirepoweSlider;
    private float _firePowerRef;
    public SliderGroup _weaponAccuracySlider;
    private float _accuracyRef;
    public SliderGroup _weaponFireRateSlider;
    private float _firerateRef;
    /// <summary>
    /// Shown only for armor; its text is the armor power as a whole-number percentage.
    /// </summary>
    public SliderGroup _armorResistSlider;

    /// <summary>
    /// root object for weapon repair components
    /// </summary>
    public GameObject WeaponRepairButton;

    /// <summary>
    /// object enables when this item can not be destroyable
    /// </summary>
    public GameObject WeaponNotBreakableGroup;

    /// <summary>
    /// object enables when this item ais destroyable
    /// </summary>
    public GameObject WeaponBreakableGroup;

    /// <summary>
    /// slider which show wepon exploatation status- percetanage of destroyabled status
    /// </summary>
    public Slider WeaponRepairStatusSlider;

    /// <summary>
    /// fill ider image which include in slider filling reoe
    /// </summary>
    public Image WeaponRepairFillSliderImage;

    /// <summary>
    /// text containg information about weapon exploatation percentage
    /// </summary>
    public Text WeaponRepairTitleText;

    /// <summary>
    /// button for call weapon preview
    /// </summary>
    public Button _viewButton,
    /// <summary>
    /// button for show and hdie iformation window
    /// </summary>
    _questionButton,
    /// <summary>
    /// buy currency button 
    /// </summary>
    _buyButton,
    /// <summary>
    /// equip current weapon
    /// </summary>
    _equipButton,
    /// <summary>
    /// use user chest if it can be found and present in opened chset
    /// </summary>
    _chestButton;

    /// <summary>
    /// continue rent buto tonw  of current item
    /// </summary>
    public Button _continueRentButton;

    /// <summary>
    /// Opened instead of a direct purchase for Primary, Secondary and Melee items, and hidden on
    /// every ResetShop.
    /// </summary>
    public WeaponRent _weaponRentForm;
    /// <summary>
    /// Item captured when a purchase starts, so OnBuyItemSucces can find it again in the rebuilt
    /// list.
    /// </summary>
    private IItem _weaponTransactionReference;
    /// <summary>
    /// Pending selection applied by every ResetShop until another item replaces it. Buying and
    /// opening customization both set it.
    /// </summary>
    private IItem _requaredForSelectWeapon;
    /// <summary>
    /// Stored kit class filter; the shown code reads it only through GetSelectedKitTemplateFilter.
    /// </summary>
    private int _selectedKitClass;
    /// <summary>
    /// Current slot filter. It chooses the timer, count, rent and price branches, and the name
    /// suffix style.
    /// </summary>
    private WeaponSlot _selectedWeaponSlotFilter;
    /// <summary>
    /// Offer that last passed CheckBuyRequirements.
    /// </summary>
    private ShopOffer _lastOffer;
    /// <summary>
    /// _dpsFactor is the value on screen, and _dpsFactorRef is the velocity that Mathf.SmoothDamp
    /// keeps between frames.
    /// </summary>
    private float _dpsFactor;
    private float _dpsFactorRef;
    /// <summary>
    /// Screen-space pixel offsets added after projecting a gadget point. With y pointing up, the
    /// sight button sits 100 px above its gadget, and the muzzle and grip buttons sit 80 px below
    /// theirs.
    /// </summary>
    [SerializeField]
    private Vector2 _sightButtonOffset = new Vector2(0f, 100f),
    _muzzleButtonOffset = new Vector2(0f, -80f),
    _gripButtonOffset = new Vector2(0f, -80f),
    _cageOffset = new Vector2(0f, 0f);
    /// <summary>
    /// When false, the customization buttons keep their layout positions and are only shown or
    /// hidden.
    /// </summary>
    [SerializeField]
    private bool _isWorldPositionButtons = true;
    /// <summary>
    /// Current rating tint, carried across frames and blended toward green, red or the default
    /// color by UpdateDps.
    /// </summary>
    private Color _dpsColor = Color.white;
    private MainMenuUiWeaponShopScrollView _weaponShopScrollView;
    /// <summary>
    /// Distinct gadget slots filled on the current weapon, rebuilt on each weapon change.
    /// UpdateCustomizationButtons uses it to mark buttons as full.
    /// </summary>
    private readonly List<GadgetSlot> _equippedSlots = new List<GadgetSlot>();

    /// <summary>
    /// Confirmation gates: a confirmed dialog clears one of them and calls the purchase again, so
    /// the second pass skips that prompt; after passing, the flag is set back to true.
    /// </summary>
    private bool _checkArmor = true, _checkHelment = true;
    private bool _information;
    /// <summary>
    /// Offer held between the repair confirmation dialog and OnRepairWeapon, which submits it.
    /// </summary>
    private ShopOffer _repairOffer;
    /// <summary>
    /// Every assignment pushes the value to the rating text and slider. UpdateDps assigns it every
    /// frame, so the UI follows the smoothing.
    /// </summary>
    public float DpsFactor
    {
        get
        {
            return this._dpsFactor;
        }
        set
        {
            this._dpsFactor = value;
            // Writes the raw float text; later in the same frame UpdateInterface overwrites it
            // with the truncated integer, because UpdateDps runs first in Update.
            this._weaponRatingText.text = this._dpsFactor.ToString();
            this._weaponRatingSlider.value = this._dpsFactor;
        }
    }

    /// <summary>
    /// Lazily caches the scroll view component found on this GameObject, so callers running before
    /// Awake still get it.
    /// </summary>
    private MainMenuUiWeaponShopScrollView WeaponShopScrollView
    {
        get
        {
            if (_weaponShopScrollView == null)
            {
                _weaponShopScrollView = gameObject.GetComponent<MainMenuUiWeaponShopScrollView>();
            }
            return _weaponShopScrollView;
        }
    }

    /// <summary>
    /// Setting it shows or hides the information window and refreshes the kill count in one step.
    /// </summary>
    private bool Information
    {
        get
        {
            return this._information;
        }
        set
        {
            this._information = value;
            this.OnInformationStateChanges(this._information);
        }
    }

    /// <summary>
    /// FindObjectOfType yields null when the scene lacks the object. Only the customization
    /// controller is checked afterwards, in Start.
    /// </summary>
    private void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _weaponCustomization = FindObjectOfType<WeaponCustomizationController>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _weaponShopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
    }

    /// <summary>
    /// Throws when there is no customization controller. It also syncs Information with the
    /// window's starting visibility, so the first toggle flips what is actually on screen.
    /// </summary>
    private void Start()
    {
        if (_weaponCustomization == null)
            throw new NullReferenceException("weapon customization controller is missed!");
        _dpsDefaultColor = _weaponRatingText.color;
        Information = _informationWindow.gameObject.GetActive();
    }

    /// <summary>
    /// In Unity this runs after Awake and, on the first enable, before Start. The list is therefore
    /// built and the first entry selected before _dpsDefaultColor is captured.
    /// </summary>
    private void OnEnable()
    {
        this.ResetShop(true);
        // Scrolls to the entry selected by ResetShop, which is the pending required item or else
        // the first entry.
        WeaponShopScrollView.UpdateScrollToSelected();
        CoreModel.DataUpdated += OnProfileDataUpdated;
        if (_weaponCustomization != null)
        {
            _weaponCustomization.OnCustomizationWeaponChangeEvent += OnCustomizationWeaponChangeEvent;
            _weaponCustomization.SetEnableCustomize(true);
        }
        // Called directly so _equippedSlots matches the weapon that is already loaded; the event
        // only fires on later changes.
        OnCustomizationWeaponChangeEvent();
    }

    /// <summary>
    /// Rebuilds _equippedSlots for the controller's current item. Gadget ids are mapped to their
    /// template slot and duplicates dropped, and Camo is added separately because camouflage is a
    /// profile field, not a gadget. For example, a sight gadget, two grip gadgets and camouflage 5
    /// give {Sight, Grip, Camo}.
    /// </summary>
    private void OnCustomizationWeaponChangeEvent()
    {
        if (_weaponCustomization != null)
        {
            _equippedSlots.Clear();
            // The list is already cleared at this point, so an unowned weapon leaves every
            // customization button marked empty.
            if (!CoreModel.Profile.HaveWeapon(_weaponCustomization.CurrentItem.GetId())) return;
            WeaponProfile weapon = CoreModel.Profile.GetWeapon(_weaponCustomization.CurrentItem.GetId());
            for (int i = 0; i < weapon.EquippedGatgets.Count; i++)
            {
                int id = weapon.EquippedGatgets[i];
                GadgetTemplate gadget = CoreModel.StaticGameData.GetGadget(id);
                if (!_equippedSlots.Contains(gadget.Slot))
                {
                    _equippedSlots.Add(gadget.Slot);
                }
            }
            if (weapon.Camouflage != 0)
            {
                _equippedSlots.Add(GadgetSlot.Camo);
            }
        }
    }
    /// <summary>
    /// Removes the two subscriptions made in OnEnable, so a hidden panel stops rebuilding on
    /// profile or weapon changes.
    /// </summary>
    private void OnDisable()
    {
        CoreModel.DataUpdated -= OnProfileDataUpdated;
        if (_weaponCustomization != null)
            _weaponCustomization.OnCustomizationWeaponChangeEvent -= OnCustomizationWeaponChangeEvent;
    }
    
    /// <summary>
    /// Rebuilds the list after a profile change without forcing the first entry. Only a pending
    /// required item is selected again.
    /// </summary>
    void OnProfileDataUpdated()
    {
        ResetShop(false);
    }

    /// <summary>
    /// Per-frame refresh. UpdateDps must run before UpdateInterface so the integer rating text
    /// wins, and the per-item updates receive the same selected item, which is null when nothing is
    /// selected.
    /// </summary>
    void Update()
    {
        // Nothing is refreshed until the customization controller exists.
        if (_weaponCustomization == null)
            return;
        IItem currentWeapon = GetSelectedItem();
        UpdateDps();
        UpdateInterface();
        UpdateDebugCommands();
        UpdateCounts(currentWeapon);
        UpdateTimers(currentWeapon);
        UpdateWeaponParametrs(currentWeapon);
        UpdateAdditionalExpiriences(currentWeapon);
    }

    /// <summary>
    /// Shows one row per positive bonus percentage. For example, Experience 15 gives "+ 15%", and a
    /// SoftMoney of 0 hides its row.
    /// </summary>
    private void UpdateAdditionalExpiriences(IItem currentWeapon)
    {
        if (currentWeapon == null)
            return;
        Bonus profileBonus = currentWeapon.GetBonus();
        bool isbonus = profileBonus != null;
        bool expbonus = isbonus && profileBonus.Experience > 0;
        _additionalExpiriencesRoot.gameObject.SetActiveFast(expbonus);
        bool softBonus = isbonus && profileBonus.SoftMoney > 0;
        _additionalSoftRoot.gameObject.SetActiveFast(softBonus);
        // Both rows have already been hidden when the item has no bonus, so there is nothing left
        // to write.
        if (!isbonus) return;
        if (expbonus)
        {
            _additionalExpiriencessText.text = "<color=white> +</color> " + profileBonus.Experience + "%";
        }
        if (softBonus)
        {
            _additionalSoftText.text = "<color=white> +</color> " + profileBonus.SoftMoney + "%";
        }
    }

    /// <summary>
    /// Shows remaining time for rented weapons and for owned armor that has not expired. The
    /// continue-rent button also needs the player to meet the item's level, and the item must not
    /// be SellType.Never.
    /// </summary>
    private void UpdateTimers(IItem currentWeapon)
    {
        if (currentWeapon == null)
            return;
        bool haveArmor = CoreModel.Profile.HasArmor();
        bool haveTime = false;
        // Stays a zero span unless one of the branches below finds a timed item.
        TimeSpan timeSpan= new TimeSpan();
        WeaponProfile weaponRentProfile = null;
        if (IsRentedWeapon(_selectedWeaponSlotFilter, currentWeapon.GetId()))
        {
            weaponRentProfile = CoreModel.Profile.GetWeapon(currentWeapon.GetId());
            // The remaining time is measured against ServerUtcTime.Now and can be negative once
            // the rent has run out.
            timeSpan = weaponRentProfile.ExpirationDate - ServerUtcTime.Now;
            haveTime = true;
        }
        else if (_selectedWeaponSlotFilter == WeaponSlot.Armor && CoreModel.Profile.HaveArmor(currentWeapon.GetId()))
        {
            ArmorProfile armorProfile = CoreModel.Profile.GetArmor(currentWeapon.GetId());
            if (!armorProfile.IsExpired)
            {
                timeSpan = armorProfile.ExpirationDate - ServerUtcTime.Now;
                haveTime = true;
            }
        }
        _armorDesc.gameObject.SetActiveFast(_selectedWeaponSlotFilter == WeaponSlot.Armor);
        _weaponTimeRoot.gameObject.SetActiveFast(haveTime);
        _continueRentButton.gameObject.SetActiveFast(haveTime && CoreModel.Profile.Level >= currentWeapon.GetLevel() && currentWeapon.GetSellType() != SellType.Never);
        if (haveTime)
        {
            // At one day or more, the text spells out days, hours, minutes and seconds, each with
            // a localized word picked by Utilities.GetDeclension from three forms. For example, 1d
            // 2h 3m 4s shows all four numbers in orange.
            if (timeSpan.TotalDays >= 1)
            {
                _weaponTimeText.text = "<color=orange>" + timeSpan.Days + "</color> " +
                                       Utilities.GetDeclension(timeSpan.Days, ScriptLocalization.Get("day1"), ScriptLocalization.Get("day2"), ScriptLocalization.Get("day3")) + " <color=orange>" +
                                       timeSpan.Hours + "</color> " +
                                       Utilities.GetDeclension(timeSpan.Hours, ScriptLocalization.Get("hour1"), ScriptLocalization.Get("hour2"), ScriptLocalization.Get("hour3")) + " <color=orange>" +
                                       timeSpan.Minutes + "</color> " +
                                       Utilities.GetDeclension(timeSpan.Minutes, ScriptLocalization.Get("minuts1"), ScriptLocalization.Get("minuts2"), ScriptLocalization.Get("minuts3")) + " <color=orange>" +
                                       timeSpan.Seconds + "</color> " + Utilities.GetDeclension(timeSpan.Seconds, ScriptLocalization.Get("seconds1"), ScriptLocalization.Get("seconds2"), ScriptLocalization.Get("seconds3"));
            }
            else if (timeSpan.Hours > 0)
            {
                // "###" drops leading zeros, so 2 h 5 m 9 s reads "2:05:09".
                _weaponTimeText.text = string.Format("{0:###}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Minutes > 0)
            {
                // Under an hour, for example 7 m 3 s reads "07:03".
                _weaponTimeText.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
            }
            else if (timeSpan.Seconds > 0)
            {
                // Under a minute, for example 45 s reads "45".
                _weaponTimeText.text = string.Format("{0:00}", timeSpan.Seconds);
            }
            else
            {
                // Zero or negative spans land here, because none of their components is positive.
                _weaponTimeText.text = ScriptLocalization.Get("RentExpired");
            }
        }
    }

    /// <summary>
    /// With the slot filter passed in by UpdateTimers, only Primary, Secondary and Melee reach the
    /// profile lookup. Owned weapons then report their IsRented flag, and unowned weapons report
    /// false.
    /// </summary>
    private bool IsRentedWeapon(WeaponSlot slot, int weaponId)
    {
        if (slot != WeaponSlot.Primary && _selectedWeaponSlotFilter != WeaponSlot.Secondary && slot != WeaponSlot.Melee)
            return false;
        if (!CoreModel.Profile.HaveWeapon(weaponId))
            return false;
        WeaponProfile profile = CoreModel.Profile.GetWeapon(weaponId);
        return profile.IsRented;
    }

    /// <summary>
    /// Shows range and ammo only when the controller has a shooter behaviour for the loaded weapon.
    /// For example, Optimal 45.7 shows "45 m", and 30 bullets per clip with 4 clips per life shows
    /// "30 / 4", in lime when a clip upgrade is present.
    /// </summary>
    private void UpdateWeaponParametrs(IItem currentWeapon)
    {
        if(currentWeapon == null)
            return;
        WeaponShooterBehaviour attachedEquipmentController = _weaponCustomization.CurrentWeaponShooterBehaviour;
        bool haveWeaponInfo = attachedEquipmentController != null;
        _distanceRoot.gameObject.SetActive(haveWeaponInfo);
        _ammoRoot.gameObject.SetActiveFast(haveWeaponInfo);
        if (haveWeaponInfo)
        {
            WeaponTemplate wt = currentWeapon.GetWeaponTemplate();
            bool hasClipUpgrade = attachedEquipmentController.GetClipUpgrades() != null;
            _distanceText.text = (int) wt.Optimal + " <color=orange>m</color>";
            _ammoText.text = (hasClipUpgrade ? "<color=lime>" : string.Empty) + attachedEquipmentController.GetBulletPerClip() + " <color=orange>/</color> " +
                             attachedEquipmentController.GetClipsPerLife() + (hasClipUpgrade ? "</color>" : string.Empty);
        }
    }

    /// <summary>
    /// The count row appears for owned throwables and medkits that have a profile. The extra-buy
    /// button additionally needs SellType.Shop, and UpdateInterface may hide it again the same
    /// frame when there is no offer.
    /// </summary>
    private void UpdateCounts(IItem currentWeapon)
    {
        if (currentWeapon == null)
            return;
        ItemProfile itemProfile = CoreModel.Profile.GetItemProfile(currentWeapon.GetId(), _selectedWeaponSlotFilter);
        bool haveItem = CoreModel.Profile.HaveItem(currentWeapon.GetId(), _selectedWeaponSlotFilter);
        bool itemCountShow = (_selectedWeaponSlotFilter == WeaponSlot.Throwable || _selectedWeaponSlotFilter == WeaponSlot.Medkit) && itemProfile != null && haveItem;
        _weaponCountRoot.gameObject.SetActiveFast(itemCountShow);
        _additionalBuy.gameObject.SetActiveFast(itemCountShow && currentWeapon.GetSellType() == SellType.Shop);
        if (itemCountShow)
        {
            // For example, a count of 3 renders as "x 3", with a large white x.
            _weaponCountText.text = "<color=white><size=36>x</size></color> " + itemProfile.Count + "<color=white><size=36></size></color>";
        }
    }

    private void UpdateDebugCommands()
    {
        
    }

    /// <summary>
    /// Advances the 3D weapon first and then syncs the list highlight to it. OnCallPrevWeapon below
    /// follows the same order.
    /// </summary>
    public void OnCallNextWeapon()
    {
        _weaponCustomization.NextWeapon();
        WeaponShopScrollView.UpdateSelectedItem();
    }

    public void OnCallPrevWeapon()
    {
        _weaponCustomization.PrevWeapon();
        WeaponShopScrollView.UpdateSelectedItem();
    }

    /// <summary>
    /// The target is the controller's DPS rounded up, and the shown value is smoothed toward it.
    /// While rising, the tint heads to green; within 0.9 of the target it returns to default; more
    /// than 0.9 above the target it heads to red. Color.Lerp clamps t to 1, so once Time.time
    /// passes one second each branch sets its color outright.
    /// </summary>
    private void UpdateDps()
    {
        int dps = (int)Mathf.Ceil(_weaponCustomization.GetWeaponDps(true));
        DpsFactor = Mathf.SmoothDamp(DpsFactor, dps, ref _dpsFactorRef, _dpsSmoothSpeed);
        if (DpsFactor < dps)
        {
            _dpsColor = Color.Lerp(_dpsColor, Color.green, Time.time);
        }
        else if (Math.Abs(DpsFactor - dps) <= 0.9f)
        {
            _dpsColor = Color.Lerp(_dpsColor, _dpsDefaultColor, Time.time);
        }
        else if (Math.Abs(DpsFactor - dps) > 0.9f)
        {
            _dpsColor = Color.Lerp(_dpsColor, Color.red, Time.time);
        }
        _weaponRatingText.color = _dpsColor;
        // The ratio DpsFactor / dps is computed with both values clamped to at least 0.0001, so a
        // DPS of 0 cannot divide by zero. For example, dps 200 with DpsFactor 198.5 gives 0.9925,
        // and the value snaps to exactly 200.
        float percentWeapon = 1f / Mathf.Clamp(dps, 0.0001f, float.MaxValue) * Mathf.Clamp(DpsFactor, 0.0001f, float.MaxValue);
        if (percentWeapon >= 0.99f)
        {
            if (percentWeapon <= 1f)
            {
                DpsFactor = dps;
            }
        }
    }

    /// <summary>
    /// After the base handling, switches to the inventory state, so closing or equipping always
    /// returns there.
    /// </summary>
    public override void ReturnBack()
    {
        base.ReturnBack();
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.Inventory);
    }

    /// <summary>
    /// Maps the selected item's slot to the matching shop lookup. Slots not listed return null, and
    /// callers treat null as "no offer". It requires a selected item, because GetSelectedItem
    /// returns null when nothing is selected.
    /// </summary>
    private ShopOffer GetSelectedItemOffer()
    {
        IItem weaponTemplate = GetSelectedItem();
        ShopOffer offerTemplate = null;
        switch (weaponTemplate.GetSlot())
        {
            case WeaponSlot.Primary:
            case WeaponSlot.Melee:
            case WeaponSlot.Secondary:
                offerTemplate = CoreModel.Shop.GetWeaponOffer(weaponTemplate.GetId());
                break;
            case WeaponSlot.Medkit:
                offerTemplate = CoreModel.Shop.GetItemOffer(weaponTemplate.GetId());
                break;
            case WeaponSlot.Armor:
                 offerTemplate = CoreModel.Shop.GetArmorOffer(weaponTemplate.GetId());
                break;
            case WeaponSlot.Throwable:
                 offerTemplate = CoreModel.Shop.GetGrenaderOffer(weaponTemplate.GetId());
                break;
            case WeaponSlot.Helmet:
                 offerTemplate = CoreModel.Shop.GetPersonalCustomizeOffer(weaponTemplate.GetId());
                break;
        }
      
        return offerTemplate;
    }

    /// <summary>
    /// Rebuilds the item card from the selected list entry. Order matters: the name text is reset
    /// before any status suffix is appended, ownership is resolved before the buy, equip and repair
    /// widgets are set, and the offer decides currency colors and icons.
    /// </summary>
    private void UpdateInterface()
    {
        this.UpdateCustomizationButtons();
        MainMenuUiScrollViewItem selectedWeaponShopViewItem =  WeaponShopScrollView.SelectedWeaponShopScrollItem;
       // With no selection, only the customization buttons are refreshed.
       if (selectedWeaponShopViewItem == null)
       {
            return;
       }
        MainMenuUiWeaponShopScrollItem shopViewParametr = selectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        IItem itemTemplate = shopViewParametr.Item;
        string itemStaticName = itemTemplate.GetName();
        int itemId = itemTemplate.GetId();
        int itemLevel = itemTemplate.GetLevel();
        bool haveItem = false;
        // Ownership is resolved per slot. Armor counts when it is owned and unexpired, or when it
        // is the default armor placeholder. Helmets are looked up by inventory id, or are the
        // default helmet. Medkits use the item store. All other slots, including throwables, use
        // the weapon store.
        switch (itemTemplate.GetSlot())
        {
		            case WeaponSlot.Armor:
                haveItem = (CoreModel.Profile.HaveArmor(itemId) && !CoreModel.Profile.GetArmor(itemId).IsExpired) || itemTemplate == EmptyItem.DefaultArmor;
                break;
            case WeaponSlot.Helmet:
                bool temp =  CoreModel.Profile.HavePersonalCustomizeItem(itemTemplate.GetInventoryId(), PersonalItemType.CUSTOMIZE_ITEM);
                 haveItem = temp || itemTemplate == EmptyItem.DefaultHelmet;
                break;
            case WeaponSlot.Medkit:
                haveItem = CoreModel.Profile.HaveItem(itemTemplate.GetId(), WeaponSlot.Medkit);
                break;
            default:
                haveItem = CoreModel.Profile.HaveWeapon(itemTemplate.GetId());
                break;
        }
        string itemDisplayName = itemTemplate.GetDisplayName();
        string itemDisplayDescription = itemTemplate.GetDisplayDescription();
        string itemDisplayLongDescription = itemTemplate.GetDisplayDescriptionLong();
        // The firepower bar is shown for weapons and throwables. Accuracy and fire-rate bars are
        // shown only for slots other than Throwable, Armor, Medkit and Helmet.
        _weaponFirepoweSlider.gameObject.SetActiveFast(itemTemplate.GetSlot() != WeaponSlot.Medkit && itemTemplate.GetSlot() != WeaponSlot.Armor && itemTemplate.GetSlot() != WeaponSlot.Helmet);
        _weaponAccuracySlider.gameObject.SetActiveFast(itemTemplate.GetSlot() != WeaponSlot.Throwable && itemTemplate.GetSlot() != WeaponSlot.Armor && itemTemplate.GetSlot() != WeaponSlot.Medkit && itemTemplate.GetSlot() != WeaponSlot.Helmet);
        _weaponFireRateSlider.gameObject.SetActiveFast(itemTemplate.GetSlot() != WeaponSlot.Throwable && itemTemplate.GetSlot() != WeaponSlot.Armor && itemTemplate.GetSlot() != WeaponSlot.Medkit && itemTemplate.GetSlot() != WeaponSlot.Helmet);
        _armorResistSlider.gameObject.SetActiveFast(itemTemplate.GetSlot() == WeaponSlot.Armor);
        _weaponNameText.text = itemDisplayName;
        _weaponTypeText.text = itemDisplayDescription;
        // Long descriptions are run through ParseDescription, which fills the stat placeholders.
        _weaponInformationText.text = ParseDescription(itemDisplayLongDescription);
        // Shows the smoothed rating truncated to an integer, overwriting the float text the
        // DpsFactor setter wrote earlier this frame.
        _weaponRatingText.text = ((int) DpsFactor).ToString();
        // Each call passes the display text, then the first value pair (false, true) as value1 and
        // (true, true) as value2, which UpdateSlider compares.
        UpdateSlider(_weaponFirepoweSlider, ((int)_weaponCustomization.GetDisplayFirepower(true, false)).ToString(), _weaponCustomization.GetDisplayFirepower(false, true), _weaponCustomization.GetDisplayFirepower(true, true));
        UpdateSlider(_weaponAccuracySlider, _weaponCustomization.GetRealAccuracy().ToString("f1") + "°", _weaponCustomization.GetDisplayAccuracy(false, true), _weaponCustomization.GetDisplayAccuracy(true, true));
        // Fire rate is compared with inverse set, so a value1 above value2 is colored green
        // instead of red.
        UpdateSlider(_weaponFireRateSlider, _weaponCustomization.GetFireRatePerMinute(true).ToString("f1") + " <color=white>" + ScriptLocalization.Get("FirePerMin") + "</color>", _weaponCustomization.GetDisplayFireRate(false, true), _weaponCustomization.GetDisplayFireRate(true, true), true);
        // Resist text is the armor power times 100, truncated; for example, 0.35 shows "35". The
        // bars reuse the firepower values.
        UpdateSlider(_armorResistSlider, ((int) (itemTemplate.GetPower()*100)).ToString(), _weaponCustomization.GetDisplayFirepower(false, true), _weaponCustomization.GetDisplayFirepower(true, true));
        bool isItemBreakableState = itemTemplate.IsBreakable();
        // The durability group needs an owned, breakable weapon-type item, while the unbreakable
        // badge needs only an unbreakable weapon-type item, owned or not.
        WeaponBreakableGroup.gameObject.SetActiveFast(isItemBreakableState && haveItem && itemTemplate.GetSlot() != WeaponSlot.Throwable && itemTemplate.GetSlot() != WeaponSlot.Armor && itemTemplate.GetSlot() != WeaponSlot.Medkit && itemTemplate.GetSlot() != WeaponSlot.Helmet);
        WeaponNotBreakableGroup.gameObject.SetActiveFast(!isItemBreakableState && itemTemplate.GetSlot() != WeaponSlot.Throwable && itemTemplate.GetSlot() != WeaponSlot.Armor && itemTemplate.GetSlot() != WeaponSlot.Medkit && itemTemplate.GetSlot() != WeaponSlot.Helmet);
        if (haveItem)
        {
            bool canRepair = false;
            // Repair data exists only for weapon slots. For helmets, medkits, throwables and armor
            // the repair button is hidden.
            if (_selectedWeaponSlotFilter != WeaponSlot.Helmet && _selectedWeaponSlotFilter != WeaponSlot.Medkit && _selectedWeaponSlotFilter != WeaponSlot.Throwable && _selectedWeaponSlotFilter != WeaponSlot.Armor)
            {
                var profile = CoreModel.Profile.GetWeapon(itemId);
                var durability = profile.Durability;
                if (isItemBreakableState)
                {
                    WeaponRepairStatusSlider.value = durability;
                    // Durability runs from 0 to 1 and blends from red to green; for example, 0.25
                    // gives a mostly red fill and title.
                    WeaponRepairFillSliderImage.color = Color.Lerp(Color.red, Color.green, durability);
                    WeaponRepairTitleText.color = Color.Lerp(Color.red, Color.green, durability);
                }
                // Any durability below 1 offers a repair.
                canRepair = profile.Durability < 1;
            }
            WeaponRepairButton.gameObject.SetActiveFast(canRepair);
        }
        ShopOffer offerTemplate = GetSelectedItemOffer();
        CurrencyView currencyViewInfo = null;
        if (offerTemplate != null)
        {
            currencyViewInfo = ViewSettings.GetCurrencyView(offerTemplate.Currency);
        }
        // The level gate compares the profile level with the item level. An item at level 10
        // becomes buyable at profile level 10.
        bool canBuyItem = CoreModel.Profile.Level >= itemLevel;
        bool canNotByWithoutBoughtAdd = !haveItem && canBuyItem;
        SellType sellType = itemTemplate.GetSellType();
        if (_customizationBackground != null)
            _customizationBackground.Color = selectedWeaponShopViewItem.Status != WeaponStatus.DEFAULT ? Color.white / 2 : Color.white;
        _equipButton.gameObject.SetActiveFast(haveItem);
        _buyButton.gameObject.SetActiveFast(canNotByWithoutBoughtAdd && sellType != SellType.Never);
        // Shop items hide the chest button. Chest-only and unsellable items show it until owned,
        // and throwables keep it even when owned. Other sell types leave the button as it was.
        switch (sellType)
        {
            case SellType.Shop:
                _chestButton.gameObject.SetActiveFast(false);
                break;
            case SellType.Chest:
            case SellType.Never:
                _chestButton.gameObject.SetActiveFast(!haveItem || itemTemplate.GetSlot() == WeaponSlot.Throwable);
                break;
        }

        string itemFreeRealText = ScriptLocalization.Get("FREE");
        int itemPrice = 0;
        if (offerTemplate != null)
            itemPrice = offerTemplate.Price;
        if (!haveItem)
        {
            string buyString = string.Empty;
            // A zero price reads as the localized FREE word; any other price goes through
            // Utilities.ConvertToPriceString.
            string itemPriceString = itemPrice == 0 ? itemFreeRealText : Utilities.ConvertToPriceString(itemPrice);

            // Weapon slots replace the price with buy-or-rent labels, because their purchase opens
            // the rent form rather than charging the offer directly.
            if (_selectedWeaponSlotFilter == WeaponSlot.Primary
                || _selectedWeaponSlotFilter == WeaponSlot.Secondary
                || _selectedWeaponSlotFilter == WeaponSlot.Melee)
            {
                itemPriceString = ScriptLocalization.Get("BuyItem");
                buyString = ScriptLocalization.Get("OrRentItem");
            }
            else
            {
                buyString = ScriptLocalization.Get("Buy NOW");
            }
                                          
            _weaponCostText.text = itemPriceString;
            _weaponCostUpText.text = buyString;
            if (currencyViewInfo != null)
            {
                _weaponCostText.color = currencyViewInfo._color;
                _weaponCurrencySprite.sprite = currencyViewInfo._icon;
            }
            // The currency icon is hidden when the item has no offer, and the cost text then keeps
            // its previous color.
            _weaponCurrencySprite.gameObject.SetActiveFast(currencyViewInfo != null);
        }

        // Consumables get the extra-purchase caption. If no offer exists, an already visible
        // extra-buy button is hidden again.
        if (_selectedWeaponSlotFilter == WeaponSlot.Throwable || _selectedWeaponSlotFilter == WeaponSlot.Medkit)
        {
            if (currencyViewInfo != null)
            {
                _weaponAdditionalBuyImage.sprite = currencyViewInfo._icon;
                _weaponAdditionalBuyText.color = currencyViewInfo._color;
                _weaponAdditionalBuyText.text = itemPrice == 0 ? itemFreeRealText : Utilities.ConvertToPriceString(itemPrice);
                _weaponAdditionalBuyCountText.text = ScriptLocalization.Get("buy additional") + " " + "<color=white><size=34>" + offerTemplate.ReferentItemId + "</size></color> " + ScriptLocalization.Get("items");
            }
            if (_additionalBuy.gameObject.activeSelf)
                _additionalBuy.gameObject.SetActiveFast(currencyViewInfo != null);
        }
        // An item is marked premium when its offer is paid in Hard or Pvp currency. Without an
        // offer, the entry's PREMIUM status decides instead.
        bool isCharacterHardOrPVPCur = false;
        if (currencyViewInfo != null)
        {
            switch (currencyViewInfo._currency)
            {
                case ShopCurrency.Hard:
                case ShopCurrency.Pvp:
                    isCharacterHardOrPVPCur = true;
                    break;
                default:
                    break;
            }
        }
        else
        {
            isCharacterHardOrPVPCur = selectedWeaponShopViewItem.Status == WeaponStatus.PREMIUM;
        }
        // The rank icon and required level are filled only while the player is below the item
        // level.
        if (!canBuyItem)
        {
            _weaponRequaredLevelIco.sprite = Utilities.GetRankIco(itemLevel);
            _weapomRequredLevelText.text = itemLevel.ToString();
        }
        // Because && binds tighter than ||, the suffix appears for premium-currency items that are
        // owned or buyable, and for every Chest or Never item. The name was reset above this
        // frame, so the suffix is never appended twice.
        if (isCharacterHardOrPVPCur && canNotByWithoutBoughtAdd ||
            (isCharacterHardOrPVPCur && haveItem || (shopViewParametr.Item.GetSellType() == SellType.Chest || shopViewParametr.Item.GetSellType() == SellType.Never)))
        {
            // Weapon and throwable filters distinguish legendary items with a magenta label. All
            // other filters get the premium label only.
            if (GetSelectedWeaponSlot() == WeaponSlot.Primary
                || GetSelectedWeaponSlot() == WeaponSlot.Secondary
                || GetSelectedWeaponSlot() == WeaponSlot.Melee
                || GetSelectedWeaponSlot() == WeaponSlot.Throwable)
            {
                if (itemTemplate.GetStatus() == WeaponStatus.LEGENDARY)
                {
                    _weaponNameText.text = _weaponNameText.text + " <size=28>" + "<color=magenta>" + ScriptLocalization.Get("LEGENDARYSTATUS") + "</color>" + "</size>";
                }
                else
                {
                    _weaponNameText.text = _weaponNameText.text + " <size=28>" + "<color=#ffba00>" + ScriptLocalization.Get("PREMIUMSTATUS") + "</color>" + "</size>";
                }
            }
            else
            {
                 _weaponNameText.text = _weaponNameText.text + " " + "<size=28>" + "<color=#ffba00>" + ScriptLocalization.Get("PREMIUMSTATUS") + "</color>" + "</size>";
            }
            
        }
        // The locked overlay covers only shop items that are unowned and above the player's level.
        _WeaponRequaredRectTransform.gameObject.SetActiveFast(!haveItem && !canBuyItem && sellType == SellType.Shop);
        UpdateInformation();
        // The perk strip is shown for legendary primaries that are buyable but unowned, or sold
        // through chests.
        _skillRect.gameObject.SetActiveFast(itemTemplate.GetStatus() == WeaponStatus.LEGENDARY && itemTemplate.GetSlot() == WeaponSlot.Primary  && (canNotByWithoutBoughtAdd || sellType == SellType.Chest));
    }

    /// <summary>
    /// Fills the description placeholders from the controller's current item: the name, the rating
    /// times 100 (0.5 gives "50"), the power as an integer, the accuracy to one decimal, and the
    /// rate of fire, each wrapped in a color tag. An item with an empty name gets empty strings, so
    /// the placeholders are cleared instead of shown.
    /// </summary>
    private string ParseDescription(string desc)
    {
        IItem weapon = _weaponCustomization.CurrentItem;
        string result = desc;
        if (weapon.GetName() != string.Empty)
        {
            result = Utilities.Format(desc, "<color=white>" + weapon.GetDisplayName() + "</color>",
                                            "<color=orange>" + weapon.GetRating() * 100 + "</color>",
                                            "<color=red>" + ((int)weapon.GetPower()) + "</color>",
                                            "<color=green>" + weapon.GetAccuracy().ToString("f1") + "</color>",
                                            "<color=cayan>" + weapon.GetRateOfFire() + "</color>");
        }
        else
        {
            result = Utilities.Format(desc, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }
        return result;
    }

    /// <summary>
    /// Hides all buttons while the item, template, mesh or customization behaviour is missing, or
    /// the weapon is still loading. Otherwise buttons are matched by list index: 0 sight, 1 muzzle,
    /// 2 grip, 3 camouflage, 4 cage. The _customizationButtons order must follow this mapping. Each
    /// button needs the weapon to be owned and the slot to be customizable.
    /// </summary>
    void UpdateCustomizationButtons()
    {
        IItem item = _weaponCustomization.CurrentItem;

        WeaponTemplate weapon = null;
        if (item != null)
        {
            weapon = item.GetWeaponTemplate();
        }
        if (item == null
                || item.GetId() == 0
                || weapon == null
                || _weaponCustomization.WeaponMesh == null
                || _weaponCustomization.isLoading
                || _weaponCustomization.CurrentWeaponCustomizationBehaviour == null)
        {
            HideCustomizationButtons();
            return;
        }
        bool haveWeapon = CoreModel.Profile.HaveWeapon(weapon.Id);
        // Camera.main is fetched each frame and used to project gadget points to screen pixels.
        Camera mainCamera = Camera.main;
        for (int i = 0; i < _customizationButtons.Count; i++)
        {
            bool show = true;
            CustomizationButton weaponCustomizationButton = _customizationButtons[i];
            switch (i)
            {
                case 0:
                    show = weapon.IsSightCustomizable;
                    weaponCustomizationButton.SetFullStatus(_equippedSlots.Contains(GadgetSlot.Sight));
                    if (_isWorldPositionButtons)
                    {
                        Vector3 position = weaponCustomizationButton.transform.position;
                        // Anchors to the first aim gadget's transform. Without one, the button
                        // keeps its current position.
                        if (_weaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget.Count > 0)
                        {
                            position = _weaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget.First().GetGadgetOrHolderTransform().position;
                        }
                        // Only active buttons are moved, so a button that turns on this frame is
                        // positioned on the next one.
                        if (weaponCustomizationButton.gameObject.activeSelf)
                        {
                            weaponCustomizationButton.transform.position = mainCamera.WorldToScreenPoint(position) + (Vector3)_sightButtonOffset;
                        }
                    }
                    break;
                case 1:
                    show = weapon.IsMuzzleCustomizable;
                    weaponCustomizationButton.SetFullStatus(_equippedSlots.Contains(GadgetSlot.Muzzle));
                    if (_isWorldPositionButtons)
                    {
                        Vector3 position = weaponCustomizationButton.transform.position;
                        if (_weaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget.Count > 0)
                        {
                            position = _weaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget.First().GetGadgetOrHolderTransform().position;
                        }
                        if (weaponCustomizationButton.gameObject.activeSelf)
                        {
                            weaponCustomizationButton.transform.position = mainCamera.WorldToScreenPoint(position) + (Vector3)_muzzleButtonOffset;
                        }
                    }
                    break;
                case 2:
                    show = weapon.IsGripCustomizable;
                    weaponCustomizationButton.SetFullStatus(_equippedSlots.Contains(GadgetSlot.Grip));
                    if (_isWorldPositionButtons)
                    {
                        Vector3 position = weaponCustomizationButton.transform.position;
                        if (_weaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget.Count > 0)
                        {
                            position = _weaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget.First().GetGadgetOrHolderTransform().position;
                        }
                        if (weaponCustomizationButton.gameObject.activeSelf)
                        {
                            weaponCustomizationButton.transform.position = mainCamera.WorldToScreenPoint(position) + (Vector3)_gripButtonOffset;
                        }
                    }
                    break;
                case 3:
                    // Camouflage has no gadget transform, so this button keeps its layout
                    // position.
                    show = weapon.IsCamouflageCustomizable;
                    weaponCustomizationButton.SetFullStatus(_equippedSlots.Contains(GadgetSlot.Camo));
                    break;
                case 4:
                    show = weapon.IsCageCustomizable;
                    weaponCustomizationButton.SetFullStatus(_equippedSlots.Contains(GadgetSlot.Cage));
                    if (_isWorldPositionButtons)
                    {
                        Vector3 position = weaponCustomizationButton.transform.position;
                        if (_weaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget.Count > 0)
                        {
                            Transform cageTransform = _weaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget.First().GetGadgetOrHolderTransform();
                            // A cage gadget without a transform hides the button for this frame.
                            if (cageTransform != null)
                            {
                                position = cageTransform.position;
                            }
                            else
                            {
                                show = false;
                            }
                        }
                        if (weaponCustomizationButton.gameObject.activeSelf)
                        {
                            weaponCustomizationButton.transform.position = mainCamera.WorldToScreenPoint(position) + (Vector3)_cageOffset;
                        }
                    }
                    break;
            }
            // Indices past 4 keep show as true, so extra buttons appear whenever the weapon is
            // owned.
            weaponCustomizationButton.gameObject.SetActiveFast(show && haveWeapon);
        }
    }

    /// <summary>
    /// Used when no weapon is ready. Null list entries are skipped, not treated as errors.
    /// </summary>
    void HideCustomizationButtons()
    {
        for (int i = 0; i < _customizationButtons.Count; i++)
        {
            CustomizationButton weaponCustomizationButton = _customizationButtons[i];
            if (weaponCustomizationButton != null)
            {
                weaponCustomizationButton.gameObject.SetActiveFast(false);
            }
        }
    }

    /// <summary>
    /// Slider 0 shows value2 and slider 1 shows value1, and both get the same "improved" flag:
    /// value1 &lt; value2, or value1 &gt; value2 when inverse is set. For example, with value1 0.8
    /// and value2 0.6 and no inverse, slider 0 is moved to sibling index 2 with the default fill,
    /// and slider 1 is filled red. With inverse, slider 1 is filled green instead.
    /// </summary>
    private void UpdateSlider(SliderGroup sliderGroup, string displayValue, float value1, float value2, bool inverse = false)
    {
        Slider slider = sliderGroup.GetSlider(0);
        sliderGroup.SetSliderValue(displayValue, 0, value2, inverse ? value1 > value2 : value1 < value2);
        sliderGroup.SetSliderValue(displayValue, 1, value1, inverse ? value1 > value2 : value1 < value2);
        slider.transform.SetSiblingIndex(value1 >= value2 ? 2 : 1);
        slider.fillRect.GetComponent<Image>().color = value1 >= value2 ? _dpsDefaultColor : Color.green;
        sliderGroup.GetSlider(1).fillRect.GetComponent<Image>().color = value1 > value2 ? (inverse ? Color.green : Color.red) : _dpsDefaultColor;
    }

    /// <summary>
    /// Writes the selected item into the kit chosen in the inventory panel. Helmets and armor use
    /// their own CoreModel calls, and only the other slots save the list returned by ModifyKit. The
    /// panel then returns to the inventory and logs the item name.
    /// </summary>
    public void OnCallEquipItem()
    {
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem = WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            Debug.LogError("Nothing selected for operation");
            return;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem =
            weaponShopBehaviourSelectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        int kitId = _mainMenuUiInventoryBehaviour.GetSelectedKitProfile();
        // KitList is indexed directly by the inventory's selected kit index.
        Kit currentKit = CoreModel.Profile.KitList[kitId];
        IItem weaponTemplate = weaponShopViewItem.Item;
        WeaponSlot slot = weaponTemplate.GetSlot();
        int weaponId = weaponTemplate.GetId();
        List<int> kitWeaponList = currentKit.ModifyKit(weaponId, slot);
        // The default helmet placeholder unequips the personal item; a real helmet is equipped by
        // its inventory id, not its template id.
        if (slot == WeaponSlot.Helmet)
        {
            if(weaponTemplate == EmptyItem.DefaultHelmet)
            {
                CoreModel.UnequipPersonalItem(slot == WeaponSlot.Helmet ? 0 : 1);
            }
            else
            {
                CoreModel.ChangeHelmet(weaponTemplate.GetInventoryId());
            }
        }
        else if(slot == WeaponSlot.Armor)
        {
            CoreModel.ChangeEquipArmor(weaponId);
        }
        else
        {
            CoreModel.SaveKit(kitId, kitWeaponList);
        }
        OnGadgetEquiped();
        LegionAnalytics.LogEquipItem(weaponTemplate.GetName());
    }

    private void OnGadgetEquiped()
    {
        ReturnBack();
    }
    
    /// <summary>
    /// Captures the item first so OnBuyItemSucces can select it again. Under-level items only get
    /// an explanatory dialog. Weapon slots open the rent form, and other slots pass the
    /// confirmation checks before the offer is sent. The item is also set as the required
    /// selection, so later list rebuilds keep it selected.
    /// </summary>
    public void OnCallBuyWeapon()
    {
        _weaponTransactionReference = GetSelectedItem();
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem =  WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            Debug.LogError("Nothing selected for operation");
            return;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem = weaponShopBehaviourSelectedWeaponShopViewItem.GetComponent<MainMenuUiWeaponShopScrollItem>();
        IItem weaponTemplate = weaponShopViewItem.Item;
        WeaponSlot slot = weaponTemplate.GetSlot();
        bool weaponUpperLevel = weaponTemplate.GetLevel() > CoreModel.Profile.Level;
        if (weaponUpperLevel)
        {
            // The message is assembled from localized fragments around the required level and the
            // player's current level.
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Required Level"), ScriptLocalization.Get("Item") + " " + ScriptLocalization.Get("Required") + " " + "<color=white><size=40>" + weaponTemplate.GetLevel() + "</size></color>" + " " + ScriptLocalization.Get("PlayerLevel") + " " + ScriptLocalization.Get("YouHaveSimple") + " " + CoreModel.Profile.Level + " " + ScriptLocalization.Get("PleaseUpYourLevel"), MainMenuUiMessageBoxType.Message);
            return;
        }
        if (slot == WeaponSlot.Primary || slot == WeaponSlot.Secondary || slot == WeaponSlot.Melee)
        {
            _weaponRentForm.gameObject.SetActiveFast(true);
            _weaponRentForm.SetData(_weaponTransactionReference);
        }
        else
        {
            if(!CheckBuyRequirements(weaponShopViewItem))
                return;
            _weaponShopBehaviour.BuyItemRequest(weaponShopViewItem.ShopOffer, OnBuyItemSucces);
            // Runs right after the request is sent, before its callback, so the ResetShop inside
            // OnBuyItemSucces already selects this item.
            SetRequairedSelection(GetSelectedItem());
        }
    }

    /// <summary>
    /// Shows a confirmation for helmets and returns false. The dialog's callback clears
    /// _checkHelment and calls OnCallBuyWeapon again, which passes this check and sets the flag
    /// back. Armor follows the same pattern when the player already has a different armor equipped.
    /// Returning true records the offer.
    /// </summary>
    private bool CheckBuyRequirements(MainMenuUiWeaponShopScrollItem selectedViewItem)
    {
        // if player buys helmet pop confirmation
        if (_checkHelment && selectedViewItem.Item.GetSlot() == WeaponSlot.Helmet)
        {
            // The localized BuyRequest text receives the item name, the price and a Hard or Soft
            // currency word.
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), string.Format(
                ScriptLocalization.Get("BuyRequest"),
                "<color=grey>" + selectedViewItem.Item.GetDisplayName() + "</color>",
                "<color=orange>" + selectedViewItem.ShopOffer.Price + "</color>",
                 ScriptLocalization.Get(selectedViewItem.ShopOffer.Currency == ShopCurrency.Hard ? "GoldDeclension" : "SoftDeclension")),
                                       MainMenuUiMessageBoxType.MessageChoose,
                                       () =>
                                       {
                                           _checkHelment =
                                                false;
                                           OnCallBuyWeapon();
                                       });
            return false;
        }

        // Set back so the next helmet purchase asks again.
        _checkHelment = true;

        //if item is armor and player already has another armor equipped show warning pop
        if (_checkArmor && selectedViewItem.Item.GetSlot() == WeaponSlot.Armor && CoreModel.Profile.HasArmor() &&
            selectedViewItem.Item.GetId() != CoreModel.Profile.EquippedArmor.Id)
        {
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("ArmorWarningDesc") , MainMenuUiMessageBoxType.MessageChoose, () =>
            {
                _checkArmor = false;
                OnCallBuyWeapon();
            });
            return false;
        }

        // Set back so the next armor swap warns again.
        _checkArmor = true;
        _lastOffer = selectedViewItem.ShopOffer;
        return true;
    }

    /// <summary>
    /// Rebuilds the list without forcing the first entry, reports success, and adds a warning for
    /// offers in the Rent category. The captured purchase item is then selected again; a null or
    /// id-0 item falls back to the first entry.
    /// </summary>
    public void OnBuyItemSucces(ShopOffer offer)
    {
        ResetShop(false);
        _messageBox.ShowMessageBox(ScriptLocalization.Get("BuyProcessSucces"), ScriptLocalization.Get("BuyProcessSuccesDescription"), MainMenuUiMessageBoxType.Message);
        if (CoreModel.Shop.GetCategory(offer.Id) == ShopCategory.Rent)
        {
            _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("GadgetsNotificationMessage"), MainMenuUiMessageBoxType.Message);
        }
        if (_weaponTransactionReference != null)
        {
            SelectItem(_weaponTransactionReference);
        }
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem =  WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            return;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem = weaponShopBehaviourSelectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        if (weaponShopViewItem == null)
        {
            return;
        }
    }
    /// <summary>
    /// Rebuilds the list to pick up the new durability and confirms the repair; the current
    /// selection is chosen again through the pending required item.
    /// </summary>
    public void OnRepairSucces(ShopOffer offer)
    {
        ResetShop(false);
        _messageBox.ShowMessageBox(ScriptLocalization.Get("RepairSucces"), ScriptLocalization.Get("RepairSuccesMessage"), MainMenuUiMessageBoxType.Message);
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem =  WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            return;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem = weaponShopBehaviourSelectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        if (weaponShopViewItem == null)
        {
            return;
        }
    }
    /// <summary>
    /// A pending required selection is tried first; it stays for the later rebuilds of the same
    /// purchase. selectFirst falls back to the first entry when nothing ends up selected.
    /// </summary>
    private void ResetShop(bool selectFirst = true)
    {
       // Hides the rent form so it does not stay open over a rebuilt list.
       _weaponRentForm.gameObject.SetActiveFast(false);
        // Regenerating replaces the scroll items, so the selection has to be applied again
        // afterwards.
        WeaponShopScrollView.GenerateScrollView();
        if (_requaredForSelectWeapon != null)
        {
           SelectItem(_requaredForSelectWeapon);
        }
       if (selectFirst)
       {
           WeaponShopScrollView.SelectFirstScrollViewIteIfEmpty();
       }
    }
    /// <summary>
    /// A null item or id 0 selects the first entry instead. Otherwise the first list entry with a
    /// matching id is selected and scrolled to; with no match, nothing changes. Every list entry is
    /// cast to MainMenuUiWeaponShopScrollItem.
    /// </summary>
    public void SelectItem(IItem item = null)
    {
        if (item == null || item.GetId() == 0)
        {
           WeaponShopScrollView.SelectFirstScrollViewIteIfEmpty();
            return;
        }
        foreach (MainMenuUiScrollViewItem viewItem in WeaponShopScrollView._scrollViewItems)
        {
            MainMenuUiWeaponShopScrollItem weaponShopViewItem = (MainMenuUiWeaponShopScrollItem) viewItem;
            if (weaponShopViewItem.Item.GetId() != item.GetId())
            {
                continue;
            }
            WeaponShopScrollView.ScrollViewSelectItem(weaponShopViewItem, true);
            return;
        }
    }

    /// <summary>
    /// Stores the item that every later ResetShop selects, until it is replaced.
    /// </summary>
    public void SetRequairedSelection(IItem weapon)
    {
        _requaredForSelectWeapon = weapon;
    }

    public void SetSelectedCharacterClassFilter(int character)
    {
         _selectedKitClass = character;
    }

    public void SetSeletedSlotFilter(WeaponSlot slot)
    {
         _selectedWeaponSlotFilter = slot;
    }

    public int GetSelectedKitTemplateFilter()
    {
        return _selectedKitClass;
    }

    public WeaponSlot GetSelectedWeaponSlot()
    {
        return _selectedWeaponSlotFilter;
    }

    /// <summary>
    /// Flips the information window through the property, which also refreshes the kill count.
    /// </summary>
    public void OnCallWeaponInfo()
    {
        Information = !Information;
    }

    /// <summary>
    /// Looks for a gold chest that lists the selected item as a weapon, rent-weapon or grenade
    /// reward. The inner break only leaves that chest's list, so when several gold chests contain
    /// the item, the last one scanned wins. On success, the panel moves to buying that chest, with
    /// PremiumMenu passed as the target state.
    /// </summary>
    public void OnCallChestButton()
    {
        IItem weapon = GetSelectedItem();
        ChestTemplate foundedGoldChest = null;
        foreach (KeyValuePair<int, ChestTemplate> goldChests in CoreModel.StaticGameData.ChestTemplates)
        {
            if (goldChests.Value.Type != ChestType.GOLD)
                continue;
            foreach (ChestItemTemplate chestTemplate in goldChests.Value.ItemTemplates)
            {
                if (chestTemplate.Type != UserRewardType.UserWeapon && chestTemplate.Type != UserRewardType.RentWeapon && chestTemplate.Type != UserRewardType.Grenade)
                    continue;
                if (weapon.GetId() != chestTemplate.Id)
                    continue;
                Debug.Log("Founded: " + weapon.GetName());
                foundedGoldChest = goldChests.Value;
                break;
            }
        }
        
        if (foundedGoldChest == null)
        {
            Debug.LogError("Cant find this weapon in chest");
            return;
        }
        MainMenuUiTransferManager uiTransferManager = FindObjectOfType<MainMenuUiTransferManager>();
        uiTransferManager.TrasnferToBuyChest(foundedGoldChest, MainMenuUiState.UserInterfaceState.PremiumMenu);
        Debug.Log("Transfer");
    }

    public void OnCallWeaponView()
    {
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponPreview);
    }
    /// <summary>
    /// Each customization entry point marks the selection for the return trip, sets the gadget slot
    /// to open, and calls ChangeState with false as its second argument.
    /// </summary>
    public void OnCallCustomizationWeaponByAim()
    {
        OnCallCustomization();
        _menuUiWeaponCustomizationBehaviour.UserCustomizationHolder = GadgetSlot.Sight;
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponCustomization, false);
    }

    public void OnCallCustomizationWeaponByBarrel()
    {
        OnCallCustomization();
        _menuUiWeaponCustomizationBehaviour.UserCustomizationHolder = GadgetSlot.Muzzle;
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponCustomization, false);
    }

    public void OnCallCustomizationWeaponByHolder()
    {
        OnCallCustomization();
        _menuUiWeaponCustomizationBehaviour.UserCustomizationHolder = GadgetSlot.Grip;
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponCustomization, false);
    }
    public void OnCallCustomizationWeaponByCage()
    {
        OnCallCustomization();
        _menuUiWeaponCustomizationBehaviour.UserCustomizationHolder = GadgetSlot.Cage;
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponCustomization, false);
    }

    public void OnCallCustomizationWeaponByCamouflage()
    {
        OnCallCustomization();
        _menuUiWeaponCustomizationBehaviour.UserCustomizationHolder = GadgetSlot.Camo;
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponCustomization, false);
    }

    /// <summary>
    /// Ensures the list selects the same item when the shop is rebuilt after customization.
    /// </summary>
    private void OnCallCustomization()
    {
        SetRequairedSelection(GetSelectedItem());
    }

    /// <summary>
    /// Applies the window visibility and then refreshes its contents.
    /// </summary>
    private void OnInformationStateChanges(bool state)
    {
        _informationWindow.gameObject.SetActive(state);
        UpdateInformation();
    }
    /// <summary>
    /// The kill count is shown for owned items other than armor, helmets and medkits, read from the
    /// weapon profile. Otherwise the parent row is hidden and the count stays 0. The number is
    /// formatted with the invariant culture.
    /// </summary>
    private void  UpdateInformation()
    {
        IItem weapon = GetSelectedItem();
        int killsCount = 0;
        if(weapon != null && weapon.HaveItem() && weapon.GetSlot() !=  WeaponSlot.Armor && weapon.GetSlot() !=  WeaponSlot.Helmet && weapon.GetSlot() !=  WeaponSlot.Medkit) {
            var profile = CoreModel.Profile.GetWeapon(weapon.GetId());
            killsCount = profile.KillCount;
                 _weaponKIllsCount.transform.parent.gameObject.SetActiveFast(true);
        }
        else
        {
             _weaponKIllsCount.transform.parent.gameObject.SetActiveFast(false);
        }
           
        _weaponKIllsCount.text = killsCount.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the item behind the highlighted list entry, or null when nothing is selected. Most
    /// per-frame updates rely on this null to skip their work.
    /// </summary>
    public IItem GetSelectedItem()
    {
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem = WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            return null;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem = weaponShopBehaviourSelectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        IItem weaponTemplate = weaponShopViewItem.Item;
        return weaponTemplate;
    }

    public void OnLevelRequaredButtonClick()
    {
    }

    /// <summary>
    /// Does nothing when the shop reports that the weapon cannot be repaired. Otherwise it stores
    /// the repair offer, prices it with the weapon's own GetRepairAmountPrice, and asks for
    /// confirmation with a credits word from Utilities.GetDeclension.
    /// </summary>
    public void OnWeaponRepairButtonClick()
    {
        MainMenuUiScrollViewItem weaponShopBehaviourSelectedWeaponShopViewItem = WeaponShopScrollView.SelectedWeaponShopScrollItem;
        if (weaponShopBehaviourSelectedWeaponShopViewItem == null)
        {
            return;
        }
        MainMenuUiWeaponShopScrollItem weaponShopViewItem = weaponShopBehaviourSelectedWeaponShopViewItem.gameObject.GetComponent<MainMenuUiWeaponShopScrollItem>();
        WeaponProfile weapon = CoreModel.Profile.GetWeapon(weaponShopViewItem.Item.GetId());
        if (!CoreModel.Shop.CanRepairWeapon(weapon.Id))
        {
            return;
        }
        _repairOffer = CoreModel.Shop.GetRepairOffer(weapon.Id);
        int repairAmountPrice = weapon.GetRepairAmountPrice(_repairOffer);
        _messageBox.ShowMessageBox(ScriptLocalization.Get("RepairingMessage"), ScriptLocalization.Get("DoYouWantRepairWeaponMessage") + " <size=40>"  + Utilities.ConvertToPriceString(repairAmountPrice) + "</size> " + Utilities.GetDeclension(repairAmountPrice, ScriptLocalization.Get("credits1"), ScriptLocalization.Get("credits2"), ScriptLocalization.Get("credits3")) + "?", MainMenuUiMessageBoxType.MessageChoose, OnRepairWeapon);
    }

    /// <summary>
    /// Submits the offer stored in _repairOffer, so it depends on OnWeaponRepairButtonClick having
    /// run first.
    /// </summary>
    private void OnRepairWeapon()
    {
        _weaponShopBehaviour.BuyItemRequest(_repairOffer, OnRepairSucces);
    }
}
