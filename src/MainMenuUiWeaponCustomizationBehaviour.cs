/*
 * Drives the main-menu panel where the player inspects and buys camouflages and gadgets for the
 * weapon held by the customization controller. Each frame, Update points the weapon view at the
 * slot in UserCustomizationHolder, eases the shown DPS toward the controller's value, and
 * refreshes the text, price and buy button for the selected scroll item. It also fills the stat
 * sliders and the range and ammo readouts. A purchase starts in OnCallBuyGadget's confirmation
 * box, goes through BuyGadget to the shop behaviour, and ends in OnBuyItemSucces, which rebuilds
 * and reselects the list. Disabling the panel stores the current selection.
 */
using CaltaTix;
using I2.Loc;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion.Dom;
using Object = UnityEngine.Object;
using CaltaTix.Legion;

public class MainMenuUiWeaponCustomizationBehaviour : MainMenuUiPanelBase
{
    public const float DISPLAY_SLIDERS_FACTOR = 1.0f;
    /// <summary>
    /// Localization keys are built by appending a template's Name to these prefixes, so each
    /// camouflage or gadget needs its own name, short description and long description entries.
    /// </summary>
    private const string LOCALIZATION_CAMO_NAME = "WeaponCamouflages/CamoName";
    private const string LOCALIZATION_CAMO_DESCRIPTION = "WeaponCamouflages/CamoDescription";
    private const string LOCALIZATION_CAMO_DESCRIPTION_LONG = "WeaponCamouflages/CamoDescriptionLong";
    private const string LOCALIZATION_GADGET_NAME = "Gadgets/GadgetName";
    private const string LOCALIZATION_GADGET_DESCRIPTION = "Gadgets/GadgetDescription";
    private const string LOCALIZATION_GADGET_DESCRIPTION_LONG = "Gadgets/GadgetDescriptionLong";
    /// <summary>
    /// Smooth time in seconds passed to Mathf.SmoothDamp in UpdateDps, so the shown DPS reaches a
    /// new value in roughly a tenth of a second.
    /// </summary>
    private const float _dpsSmoothSpeed = 0.1f;
    private const float _slidersSpeed = 0.1f;

    public MainMenuBackground _customizationBackground;

    private MainMenuUiState _uiStateBehaviour;
    private WeaponCustomizationController _weaponCustomization;
    private WeaponCustomizationBehaviour _weaponCustomizationBehaviour;
    private WeaponCustomizationWeaponTransformBehaviour _weaponCustomizationWeaponTransformBehaviour;
    private MainMenuUiShopBehaviour _weaponShopBehaviour;
    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiWeaponCustomizationScrollView _gadgetScrollView;

    /// <summary>
    /// Slot being edited. Camo selects the camouflage branch everywhere in this class; any other
    /// value takes the gadget branch, though GetSelectedGadget only resolves Sight, Muzzle, Grip
    /// and Cage.
    /// </summary>
    public GadgetSlot UserCustomizationHolder;

    //main info
    public GameObject _informationWindow;
    /// <summary>
    /// Displayed DPS, which lags behind the real value; _dpsFactorRef is the velocity state
    /// SmoothDamp carries from frame to frame.
    /// </summary>
    private float _dpsFactor = 0;
    private float _dpsFactorRef;
    /// <summary>
    /// Colour of the rating text, blended further each frame in UpdateDps rather than reset.
    /// </summary>
    private Color _dpsColor = Color.white;
    /// <summary>
    /// Captured from the rating text in Start; UpdateSlider also uses it as the neutral fill
    /// colour.
    /// </summary>
    private Color _dpsDefaultColor;

    //top panel
    public Text _weaponNameText;
    public Text _weaponTypeText;
    public Text _weaponRatingText;
    public Text _weaponCostText;
    public Text _weaponInformationText;
    public Slider _weaponRatingSlider;
    
    [Header("Distance values")]
    public GameObject _distanceRoot;
    public Text _distanceText;
    [Header("Ammo values")]
    public GameObject _ammoRoot;
    public Text _ammoText;
    

    public Button _buyButton;
    public Button _equipButton;
    public Image _weaponCurrencySprite;

    //parametred
    public SliderGroup _weaponFirepoweSlider;
    private float _firePowerRef;
    public SliderGroup _weaponAccuracySlider;
    private float _accuracyRef;
    public SliderGroup _weaponFireRateSlider;
    private float _firerateRef;

    //skill host
    public RectTransform _skillRect;
    public Text _skillDescription;
    
    /// <summary>
    /// Every assignment pushes the value to both the rating text and the rating slider, so each
    /// smoothing step in UpdateDps is shown at once.
    /// </summary>
    public float DpsFactor
    {
        get { return _dpsFactor; }
        set
        {
            _dpsFactor = value;
            _weaponRatingText.text = _dpsFactor.ToString();
            _weaponRatingSlider.value = _dpsFactor;
        }
    }

    /// <summary>
    /// Offer resolved by the latest buy step; each step clears it and looks it up again.
    /// </summary>
    private ShopOffer _lastOffer;

    //info
    private bool _information;


    /// <summary>
    /// Setting this opens or closes the information window through OnInformationStateChanges.
    /// </summary>
    private bool Information
    {
        get { return _information; }
        set
        {
            _information = value;
            OnInformationStateChanges(_information);
        }
    }

    private MainMenuUiPlayerPanelBehaviour _playerPanelBehaviour;

    /// <summary>
    /// Looked up scene-wide on first access and cached afterwards.
    /// </summary>
    private MainMenuUiPlayerPanelBehaviour PlayerPanelBehaviour
    {
        get
        {
            if (_playerPanelBehaviour == null)
            {
                _playerPanelBehaviour = FindObjectOfType<MainMenuUiPlayerPanelBehaviour>();
            }

            return _playerPanelBehaviour;
        }
    }

    /// <summary>
    /// Controllers are searched scene-wide, while the scroll view and shop behaviour must sit on
    /// this panel's own GameObject.
    /// </summary>
    private void Awake()
    {
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _weaponCustomization = FindObjectOfType<WeaponCustomizationController>();
        _weaponCustomizationBehaviour = FindObjectOfType<WeaponCustomizationBehaviour>();
        _weaponCustomizationWeaponTransformBehaviour = FindObjectOfType<WeaponCustomizationWeaponTransformBehaviour>();
        _gadgetScrollView = GetComponent<MainMenuUiWeaponCustomizationScrollView>();
        _weaponShopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
    }

    /// <summary>
    /// Fails loudly when the controller is absent. The default rating colour is read here, before
    /// UpdateDps starts changing it.
    /// </summary>
    private void Start()
    {
        if (_weaponCustomization == null)
        {
            throw new NullReferenceException("weapon customization controller is missed!");
        }

        _dpsDefaultColor = _weaponRatingText.color;
    }

    /// <summary>
    /// The gadget list is rebuilt on every activation, so it reflects purchases made elsewhere
    /// while the panel was hidden.
    /// </summary>
    private void OnEnable()
    {
        _gadgetScrollView.GenerateScrollView();
    }
    
    /// <summary>
    /// Commits the current choice when the panel closes: the selected camouflage is handed to
    /// TryInstallCamo, any other slot's gadget to TrySaveGadget.
    /// </summary>
    private void OnDisable()
    {
        if (UserCustomizationHolder == GadgetSlot.Camo)
        {
            var customization = GetSelectedCamouflage();
            if (customization != null)
            {
                _weaponCustomization.TryInstallCamo(customization);
            }
        }
        else
        {
            var customization = GetSelectedGadget();
            if (customization != null)
            {
                _weaponCustomization.TrySaveGadget(customization);
            }
        }
        // Clears the focus point that Update sets every frame, so the weapon view stops focusing
        // on a slot.
        _weaponCustomizationWeaponTransformBehaviour.SetFocusPoint(GadgetSlot.None);
    }

    /// <summary>
    /// Order matters: UpdateDps sets DpsFactor before UpdateInterface writes its truncated value to
    /// the rating text.
    /// </summary>
    private void Update()
    {
        if (_weaponCustomization == null)
        {
            return;
        }
        
        UpdateFocusPoint();
        UpdateDps();
        UpdateInterface();

        UpdateWeaponParametrs();
    
    }
    
    private void UpdateFocusPoint()
    {
        _weaponCustomizationWeaponTransformBehaviour.SetFocusPoint(UserCustomizationHolder);
    }

    /// <summary>
    /// Rounds the real DPS up, eases DpsFactor toward it and tints the text. It turns green while
    /// rising, default when within 0.9, and red when above by more. Color.Lerp clamps its t, so
    /// once Time.time passes 1 each tint is reached immediately.
    /// </summary>
    private void UpdateDps()
    {
        //Mathf.Ceil here is don't give very smooth value to display
        var dps = (int)Mathf.Ceil(_weaponCustomization.GetWeaponDps(true));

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
        
        // Ratio DpsFactor/dps with both clamped away from zero. With dps 42 and DpsFactor 41.8 the
        // ratio is about 0.995, so the value snaps to 42. A value above the target, such as 42.1,
        // gives 1.0024 and keeps easing down instead.
        var factor = (1.0f / Mathf.Clamp(dps, 0.0001f, float.MaxValue) *
                      Mathf.Clamp(DpsFactor, 0.0001f, float.MaxValue));
        if (factor >= 0.99f && factor <= 1.00f)
        {
            DpsFactor = dps;
        }
    }

    /// <summary>
    /// Rebuilds the scroll view so newly owned items show their new state.
    /// </summary>
    private void ResetShop()
    {
        _gadgetScrollView.GenerateScrollView();
    }

    /// <summary>
    /// Asks the player to confirm a purchase. The prompt names the item in grey and the price in
    /// orange, and picks the gold or soft currency wording from the offer's currency. A selected
    /// camouflage or gadget with an existing offer is needed here, or the property reads fail.
    /// </summary>
    public void OnCallBuyGadget()
    {
        var itemName = string.Empty;
        var weaponId = _weaponCustomization.CurrentItem.GetId();
        var gadgetId = 0;
        
        _lastOffer = null;
        
        if(UserCustomizationHolder == GadgetSlot.Camo)
        {
            var camo = GetSelectedCamouflage();
            gadgetId = camo.Id ;
            _lastOffer = CoreModel.Shop.GetCamouflageOffer(gadgetId, weaponId);

            itemName = ScriptLocalization.Get("Camouflage") + " <color=grey>" +
                       ScriptLocalization.Get(LOCALIZATION_CAMO_NAME + camo.Name) + "</color>";
        }
        else
        {
            var gadget = GetSelectedGadget();
            gadgetId = gadget.Id;
            _lastOffer = CoreModel.Shop.GetGategetOffer(gadgetId, weaponId);

            itemName = ScriptLocalization.Get("Gadget") + " <color=grey>" + ScriptLocalization.Get(LOCALIZATION_GADGET_NAME + gadget.Name) + "</color>";
        }

        // BuyGadget is passed as the callback for the choose-type box; nothing is bought until it
        // runs.
        _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"),
            string.Format(ScriptLocalization.Get("BuyRequest"), itemName,
                "<color=orange>" + _lastOffer.Price + "</color>",
                ScriptLocalization.Get(_lastOffer.Currency == ShopCurrency.Hard
                    ? "GoldDeclension"
                    : "SoftDeclension")), MainMenuUiMessageBoxType.MessageChoose,
            BuyGadget);
    }

    /// <summary>
    /// Resolves the selection and offer again instead of reusing the prompt's result. For gadgets
    /// whose offer has RequiredId above zero, the weapon must already own that gadget; otherwise a
    /// message names it and the method returns without buying.
    /// </summary>
    private void BuyGadget()
    {
        var itemName = string.Empty;
        var weaponId = _weaponCustomization.CurrentItem.GetId();
        var gadgetId = 0;
        
        _lastOffer = null;

        if (UserCustomizationHolder == GadgetSlot.Camo)
        {
            var camo = GetSelectedCamouflage();

            gadgetId = camo.Id;
            _lastOffer = CoreModel.Shop.GetCamouflageOffer(gadgetId, weaponId);

            itemName = ScriptLocalization.Get("Camouflage");

            if (camo == null)
            {
                throw new NullReferenceException("Camouflage for buying is null");
            }
        }
        else
        {
            var gadget = GetSelectedGadget();

            gadgetId = gadget.Id;
            _lastOffer = CoreModel.Shop.GetGategetOffer(gadgetId, weaponId);

            itemName = ScriptLocalization.Get("Gadget");

            if (_lastOffer.RequiredId > 0)
            {
                if (!CoreModel.Profile.GetWeapon(weaponId).HaveGadget(_lastOffer.RequiredId))
                {
                    var requiredGadget = CoreModel.StaticGameData.GetGadget(_lastOffer.RequiredId);

                    _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("ForUnlockGadgetDesc") + " <color=orange>" + ScriptLocalization.Get(LOCALIZATION_GADGET_NAME + requiredGadget.Name) + "</color>", MainMenuUiMessageBoxType.Message);
                    return;
                }
            }

            if (gadget == null)
            {
                throw new NullReferenceException("Gadget for buying is null");
            }
        }

        if (_lastOffer == null)
        {
            throw new NullReferenceException("shop offer is null : " + gadgetId);
        }

        // The offer goes to the shop behaviour with OnBuyItemSucces as the success callback and no
        // failure callback.
        _weaponShopBehaviour.BuyItemRequest(_lastOffer, OnBuyItemSucces, null);
    }

    /// <summary>
    /// Reads the selection before ResetShop rebuilds the list, then uses it to find and reselect
    /// the matching item, so the bought item stays highlighted.
    /// </summary>
    public void OnBuyItemSucces(ShopOffer offer)
    {
        var camo = GetSelectedCamouflage();
        var gadget = GetSelectedGadget();

        ResetShop();
        _messageBox.ShowMessageBox(ScriptLocalization.Get("BuyProcessSucces"),
            UserCustomizationHolder == GadgetSlot.Camo
                ? ScriptLocalization.Get("CamoWasSuccesToBuy")
                : ScriptLocalization.Get("GadgetWasSuccesToBuy"), MainMenuUiMessageBoxType.Message);

        if (_gadgetScrollView != null)
        {
            var scrollItem = UserCustomizationHolder == GadgetSlot.Camo ? _gadgetScrollView.SelectScrollViewItemByCamouflate(camo) : _gadgetScrollView.SelectScrollViewItemByGadgetTemplate(gadget);
            _gadgetScrollView.SelectScrollViewitem(scrollItem);

        }

    }

    /// <summary>
    /// Runs the base panel handling first, then switches the UI state back to the main menu.
    /// </summary>
    public override void ReturnBack()
    {
        base.ReturnBack();
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu);
    }

    /// <summary>
    /// Runs every frame. The skill box is hidden first and shown again only when the selected
    /// gadget has skills. Without an item, with a medkit, or with no selected widget, the method
    /// returns before reaching the sliders, which keep their last values.
    /// </summary>
    private void UpdateInterface()
    {
        _skillRect.gameObject.SetActive(false);
        var item = _weaponCustomization.CurrentItem;
        if (item == null)
        {
            return;
        }

        if (item.GetSlot() == WeaponSlot.Medkit)
        {
            return;
        }

        var weaponTemplate = item.GetWeaponTemplate();
        var weaponProfile = CoreModel.Profile.GetWeapon(weaponTemplate.Id);
        
        if (UserCustomizationHolder == GadgetSlot.Camo)
        {
            var widget = GetSelectedWidget();
            if (widget == null)
            {
                return;
            }
            CamouflageTemplate camouflage = widget.Camouflage;
            
            if (camouflage != null)
            {
                var localizationName = ScriptLocalization.Get(LOCALIZATION_CAMO_NAME + camouflage.Name);
                var localizationDescription = ScriptLocalization.Get(LOCALIZATION_CAMO_DESCRIPTION + camouflage.Name);
                var localizationDescriptionLong = ScriptLocalization.Get(LOCALIZATION_CAMO_DESCRIPTION_LONG + camouflage.Name);
    
                _weaponNameText.text = localizationName;
                _weaponTypeText.text = localizationDescription;
                _weaponInformationText.text = localizationDescriptionLong;
    
                var offer = CoreModel.Shop.GetCamouflageOffer(camouflage.Id, weaponTemplate.Id);
                if (offer != null)
                { 
                    var currencyView = ViewSettings.GetCurrencyView(offer.Currency);
                    // A camouflage counts as owned if the weapon profile has it or it is the
                    // default one; the default camouflage never gets a buy button.
                    var owned = weaponProfile.HaveCamouflage(camouflage.Id) || camouflage.IsDefault; 
                    _buyButton.gameObject.SetActive(!owned);
                    if (camouflage.IsDefault)
                        _buyButton.gameObject.SetActive(false);
                    
                    // A price of zero is shown as the word FREE; any other price is formatted by
                    // Utilities.ConvertToPriceString.
                    var FREE = "FREE";
                    var cost = offer.Price;
                    if(!owned)
                    {
                        _weaponCostText.text = cost == 0 ? FREE : Utilities.ConvertToPriceString(cost);
                        _weaponCostText.color = currencyView._color;
                        _weaponCurrencySprite.sprite = currencyView._icon;
                    }
                    
                    _weaponCostText.text = cost == 0 ? FREE : Utilities.ConvertToPriceString(cost);
                    _weaponCurrencySprite.sprite = currencyView._icon;
                }
                else
                {
                    _buyButton.gameObject.SetActive(false);
                }
            }
            
            // Camouflages have no equip action here, so the button stays hidden.
            _equipButton.gameObject.SetActive(false);
        }
        else
        {
            var widget = GetSelectedWidget();
            if (widget == null)
            {
                return;
            }
            
            var gadget = widget.Gadget;
            var localizationName = ScriptLocalization.Get(LOCALIZATION_GADGET_NAME + gadget.Name);
            var localizationDescription = ScriptLocalization.Get(LOCALIZATION_GADGET_DESCRIPTION + gadget.Name);
            var localizationDescriptionLong = ScriptLocalization.Get(LOCALIZATION_GADGET_DESCRIPTION_LONG + gadget.Name);
            _weaponNameText.text = localizationName;
            _weaponTypeText.text = localizationDescription;
            _weaponInformationText.text = localizationDescriptionLong;
            // Owned means bought for this weapon or granted by default; ownership only controls
            // the buy button and cost colour, while the price is still shown.
            var owned = weaponProfile.HaveGadget(gadget.Id) || gadget.HaveByDefault;

            _equipButton.gameObject.SetActive(false);

            ShopOffer offer;
            // Gadgets without a shop offer get no buy button and an empty cost and currency icon.
            if (CoreModel.Shop.TryGetGadgetOffer(gadget.Id, weaponTemplate.Id, out offer))
            {
                _buyButton.gameObject.SetActive(!owned);
                
                var currencyView = ViewSettings.GetCurrencyView(offer.Currency);
                var FREE = "FREE";
                var cost = offer.Price;
                if (!owned)
                {
                    _weaponCostText.text = cost == 0 ? FREE : Utilities.ConvertToPriceString(cost);
                    _weaponCostText.color = currencyView._color;
                    _weaponCurrencySprite.sprite = currencyView._icon;
                }
                
                _buyButton.interactable = true;
                _weaponCostText.text = cost == 0 ? FREE : Utilities.ConvertToPriceString(cost);
                _weaponCurrencySprite.sprite = currencyView._icon;
                // Gadgets sold for hard currency get a status tag after their name: magenta for
                // legendary, orange for premium otherwise.
                var hard = currencyView._currency == ShopCurrency.Hard;
                if (hard)
                {
                    if (gadget.Status == WeaponStatus.LEGENDARY)
                    {
                        _weaponNameText.text += " <size=28><color=magenta>" + ScriptLocalization.Get("LEGENDARYSTATUS") + "</color></size>";

                    }
                    else
                    {
                        _weaponNameText.text += " <size=28><color=#ffba00>" + ScriptLocalization.Get("PREMIUMSTATUS") + "</color></size>";
                    }
                }
                // Only the first skill on the gadget prefab's WeaponGadgetBehaviour is described.
                if (gadget != null && gadget.Prefab != null)
                {
                    var skillList = gadget.Prefab.GetComponent<WeaponGadgetBehaviour>()._skillList;
                    if(skillList.Count > 0)
                    {
                        _skillDescription.text = ScriptLocalization.Get(skillList.First().SkillDescription);
                        _skillRect.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                _buyButton.gameObject.SetActive(false);
                _weaponCostText.text = string.Empty;
                _weaponCostText.text = string.Empty;
                _weaponCurrencySprite.sprite = null;
                _weaponCurrencySprite.sprite = null;
            }
        }

        // Overwrites the float text set by DpsFactor with a truncated integer, so 41.7 shows as
        // 41.
        _weaponRatingText.text = ((int)DpsFactor).ToString();
        
        
        
        // Each stat's two display values differ only in the first argument; UpdateSlider draws
        // both and highlights the gap. The fire-rate slider passes inverse, reversing which
        // direction counts as better.
        UpdateSlider(_weaponFirepoweSlider, ((int)_weaponCustomization.GetDisplayFirepower(true, false)).ToString(),  _weaponCustomization.GetDisplayFirepower(false, true), _weaponCustomization.GetDisplayFirepower(true, true));
        UpdateSlider(_weaponAccuracySlider, _weaponCustomization.GetRealAccuracy().ToString("f1") + "°",  _weaponCustomization.GetDisplayAccuracy(false, true), _weaponCustomization.GetDisplayAccuracy(true, true));
        UpdateSlider(_weaponFireRateSlider, _weaponCustomization.GetFireRatePerMinute(true).ToString("f1") + " <color=white>" + ScriptLocalization.Get("FirePerMin") + "</color>",  _weaponCustomization.GetDisplayFireRate(false, true), _weaponCustomization.GetDisplayFireRate(true, true), true);
    }

    /// <summary>
    /// Returns the first scroll item flagged as selected, or null when none is selected.
    /// </summary>
    private MainMenuUiWeaponCustomizationScrollViewItem GetSelectedWidget()
    {
        foreach (var scrollViewItem in _gadgetScrollView._scrollViewItems)
        {
            if (scrollViewItem.IsSelected)
            {
                return scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();
            }
        }

        return null;
    }

    /// <summary>
    /// Takes the first gadget in the list for the current slot. Camo and any other unmapped slot
    /// give null, and an empty list makes First throw.
    /// </summary>
    private GadgetTemplate GetSelectedGadget()
    {
        GadgetTemplate customization = null;

        switch (UserCustomizationHolder)
        {
            case GadgetSlot.Sight:
                customization = _weaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget.First().Gadget;
                break;
            case GadgetSlot.Muzzle:
                customization = _weaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget.First().Gadget;
                break;
            case GadgetSlot.Grip:
                customization = _weaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget.First().Gadget;
                break;
            case GadgetSlot.Cage:
                customization = _weaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget.First().Gadget;
                break;
        }

        return customization;
    }

    /// <summary>
    /// Reads the camouflage template from the current weapon's customization behaviour; nothing
    /// checks that behaviour for null.
    /// </summary>
    private CamouflageTemplate GetSelectedCamouflage()
    {
        return _weaponCustomization.CurrentWeaponCustomizationBehaviour._camouflage.Camouflage;
    }
    
    /// <summary>
    /// Slider 0 shows value2 and slider 1 shows value1. With value1 0.6 and value2 0.8, slider 0 is
    /// green and moved to sibling index 1, under slider 1's neutral fill, so a green band from 0.6
    /// to 0.8 stays visible.
    /// </summary>
    private void UpdateSlider(SliderGroup sliderGroup, string displayValue, float value1, float value2, bool inverse = false)
    {

        var realSlider = sliderGroup.GetSlider(0);

        var realValue = value2;

        sliderGroup.SetSliderValue(displayValue, 0, realValue, inverse ? (value1 > realValue) : (value1 < realValue));
        sliderGroup.SetSliderValue(displayValue, 1, value1, inverse ? (value1 > realValue) : (value1 < realValue));

        // Unity draws later siblings on top, so when value1 is at least value2, slider 0 goes to
        // index 2 and covers slider 1.
        realSlider.transform.SetSiblingIndex(value1 >= realValue ? 2 : 1);

        realSlider.fillRect.GetComponent<Image>().color = value1 >= realValue ? _dpsDefaultColor : Color.green;
        // Slider 1 turns red when value1 exceeds value2, or green when inverse, because a higher
        // value then counts as better.
        sliderGroup.GetSlider(1).fillRect.GetComponent<Image>().color = (value1 > realValue) ? (inverse ? Color.green : Color.red) : _dpsDefaultColor;
    }

    /// <summary>
    /// Bound to the info button; each call flips the window between open and closed.
    /// </summary>
    public void OnCallWeaponInfo()
    {
        Information = !Information;
    }

    private void OnInformationStateChanges(bool state)
    {
        _informationWindow.gameObject.SetActive(state);
        UpdateInformation();
    }

    /// <summary>
    /// Kill count is read only for an owned item outside the armor, helmet and medkit slots;
    /// otherwise it stays zero.
    /// </summary>
    private void UpdateInformation()
    {
        var weapon = _weaponCustomization.CurrentItem;
        var victories = 0;

        if (weapon != null && weapon.HaveItem() && weapon.GetSlot() != WeaponSlot.Armor && weapon.GetSlot() != WeaponSlot.Helmet && weapon.GetSlot() != WeaponSlot.Medkit)
        {
            var profile = CoreModel.Profile.GetWeapon(weapon.GetId());
            victories = profile.KillCount;
        }
    }

    /// <summary>
    /// The range and ammo rows are shown only while the controller has a shooter behaviour for the
    /// current weapon, and hidden otherwise.
    /// </summary>
    private void UpdateWeaponParametrs()
    {
        var weapon = _weaponCustomization.CurrentItem;
        WeaponShooterBehaviour shooterBehaviour = _weaponCustomization.CurrentWeaponShooterBehaviour;
        
        var haveWeapon = shooterBehaviour != null;
        
        _distanceRoot.gameObject.SetActive(haveWeapon);
        _ammoRoot.gameObject.SetActive(haveWeapon);
        
        if (haveWeapon)
        {
            var template = weapon.GetWeaponTemplate();
            var haveClip = shooterBehaviour.GetClipUpgrades() != null;
            // Optimal distance is truncated to whole metres, so 35.8 shows as 35 M.
            _distanceText.text = ((int)template.Optimal) + " <color=orange>M</color>";
            // Shows bullets per clip over clips per life, for example 30 / 4, tinted lime when the
            // shooter reports clip upgrades.
            _ammoText.text = (haveClip ? "<color=lime>" : string.Empty) +
                             shooterBehaviour.GetBulletPerClip() + " <color=orange>/</color> " +
                             shooterBehaviour.GetClipsPerLife() + (haveClip ? "</color>" : string.Empty);
        }
    }
}
