/*
 * Shows a rotating main-menu offer of weapons and helmets the player does not own yet, and opens
 * the weapon shop on the shown item when clicked. Enabling starts a coroutine that waits for the
 * core model's data, then fills the candidate list once and moves to the next candidate every five
 * seconds. Setting SelectedItem is the only path that updates the icon and label. The widget hides
 * itself when a special offer is present or later granted, and when no candidate passes the
 * filters.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiWeaponOffer : LegionBehaviour {
    public const float CHANGE_OFFER_TIME = 5f;
    public Animator _animator;
    public Image _itemIcon;
    public Text _itemNameText;
    private bool _isLoaded;

    private List<IItem> _selectedItems = new List<IItem>();
    /// <summary>
    /// Starts at -1 so the first ChangeOfferItem shows index 0. The index is not reset on
    /// re-enable, so rotation resumes where it stopped.
    /// </summary>
    private int _selectedItemIndex = -1;

    private IItem _selectedItem;

    private MainMenuUiState _uiStateBehaviour;
    private MainMenuUiBehaviour _uiBehaviour;

    public IItem SelectedItem {
        get {
            return _selectedItem;
        }

        // Assigning also refreshes the icon and text through OnSelected, which throws on null.
        private set {
            _selectedItem = value;

            OnSelected(_selectedItem);
        }
    }

    /// <summary>
    /// Subscribes here and unsubscribes in OnDestroy, so the handler stays attached while the
    /// object is inactive and can hide it again at any time.
    /// </summary>
    void Awake() {
        var hasSpecialOffer = !CoreModel.SpecialOffer.IsEmpty;
        // Deactivating here means OnEnable and the rotation never start while a special offer
        // exists.
        gameObject.SetActive(!hasSpecialOffer);

        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _uiBehaviour = FindObjectOfType<MainMenuUiBehaviour>();

        CoreModel.Quark.SpecialOfferGranted += OnSpecialOffer;
    }

    void OnSpecialOffer(SpecialOffer offer)
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        CoreModel.Quark.SpecialOfferGranted -= OnSpecialOffer;
    }

    /// <summary>
    /// Unity stops coroutines on deactivation, so each re-enable starts a fresh wait, reload and
    /// rotation.
    /// </summary>
    void OnEnable() {
        StartCoroutine(ProcessWidget());
    }

    IEnumerator ProcessWidget() {
        // Polls once per frame until the model, its static data and the load flag are all ready,
        // since LoadItems reads the static game data.
        while (CoreModel == null || CoreModel.StaticGameData == null || CoreModel.IsDataLoadComplete == false) {
            yield return null;
        }

        LoadItems();

        if (_animator != null) {
            _animator.SetBool("isLoaded", true);
        }


        // Runs until the object is disabled or destroyed. The first item is shown immediately,
        // then a new one every CHANGE_OFFER_TIME seconds.
        while (true) {
            ChangeOfferItem();
            yield return new WaitForSeconds(CHANGE_OFFER_TIME);
        }
    }

    void LoadItems() {
        if (_selectedItems == null) {
            _selectedItems = new List<IItem>();
        }
        // Rebuilt from scratch on every enable, so items bought meanwhile drop out of the
        // rotation.
        _selectedItems.Clear();

        var allItems = new List<IItem>();

        //load weapons
        foreach (var weaponData in CoreModel.StaticGameData.WeaponTemplates) {
            var weapon = new ItemWeapon(
                CoreModel.StaticGameData.GetWeapon(weaponData.Value.Id),
                CoreModel,
                ViewSettings
            );

            if (weapon.HaveItem()) {
                continue;
            }

            allItems.Add(weapon);
        }

        foreach (var Helmetdata in CoreModel.StaticGameData.PersonCustomizeTemplates)
        {
            var Helmet = new ItemHelmet(
                CoreModel.StaticGameData.GetPersonalItem(Helmetdata.Value.Id),
                CoreModel,
                ViewSettings
                );

            if (Helmet.HaveThisItemInInventory())
            {
                continue;
            }

            allItems.Add(Helmet);
        }

        // An item is kept only if it is in one of the four slots, has a shop offer of the matching
        // kind, requires a level the profile has reached and is priced in hard currency.
        foreach (var item in allItems) {
            //filter all except primary, secondary, melee and helmet
            if (item.GetSlot() != WeaponSlot.Primary
                && item.GetSlot() != WeaponSlot.Secondary
                && item.GetSlot() != WeaponSlot.Melee
                && item.GetSlot() != WeaponSlot.Helmet
                ) {
                continue;
            }

            var shopOffer = null as ShopOffer;
            if (item.GetSlot() == WeaponSlot.Helmet) {
                shopOffer = CoreModel.Shop.GetPersonalCustomizeOffer(item.GetId());

                if (shopOffer == null) {
                    continue;
                }
            } else {
                shopOffer = CoreModel.Shop.GetWeaponOffer(item.GetId());

                if (shopOffer == null) {
                    continue;
                }
            }
            
            if (CoreModel.Profile.Level < item.GetLevel()) {
                continue;
            }

            if (shopOffer.Currency != ShopCurrency.Hard) {
                continue;
            }
            
            _selectedItems.Add(item);
        }

        if (_selectedItems.Count == 0) {
            // Hiding here stops the coroutine at its next yield; the ChangeOfferItem call that
            // still runs returns early on the empty list.
            gameObject.SetActive(false);
        }

    }

    void ChangeOfferItem() {
        if (_selectedItems.Count == 0) {
            return;
        }

        if (_animator != null) {
            _animator.SetTrigger("ChangeItem");
        }

        // Wraps to the start: with three items the index goes -1, 0, 1, 2 and then 3, which
        // becomes 0. This also covers a list that shrank after a reload.
        _selectedItemIndex++;
        if (_selectedItemIndex >= _selectedItems.Count) {
            _selectedItemIndex = 0;
        }

        SelectedItem = _selectedItems[_selectedItemIndex];
    }

    void OnSelected(IItem newWeapon) {
        if (newWeapon == null) {
            throw new System.NullReferenceException("weapon is null");
        }

        string postfixText = string.Empty;
        // Statuses outside these cases leave the postfix empty, so only the name is shown.
        switch (newWeapon.GetStatus()) {
            case (WeaponStatus.STANDART):
            case (WeaponStatus.PREMIUM):
                postfixText = "<color=orange><size=24>" + I2.Loc.ScriptLocalization.Get("PREMIUM") + "</size></color>";
                break;
            case (WeaponStatus.LEGENDARY):
                postfixText = "<color=magenta><size=24>" + I2.Loc.ScriptLocalization.Get("LEGENDARYSTATUS") + "</size></color>";
                break;
        }

        _itemIcon.sprite = newWeapon.GetShopIcon();
        _itemNameText.text = "<size=40>" + newWeapon.GetDisplayName() + "</size>" + " " + postfixText;
    }

    public void OnClick() {
        if (SelectedItem == null) {
            return;
        }

        // The state change comes before the panel lookup and the shop is then filtered to the
        // item's slot and told to select it.
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponShop, true);

        var shopUiBehaviour = _uiBehaviour.GetPanelById("WeaponShop").Panel.GetComponent<MainMenuUiWeaponShopBehaviour>();

        if (shopUiBehaviour == null) {
            throw new System.NullReferenceException("Shop is null");
        }

        shopUiBehaviour.SetRequairedSelection(SelectedItem);
        shopUiBehaviour.SetSeletedSlotFilter(SelectedItem.GetSlot());

        shopUiBehaviour.SelectItem(SelectedItem);
    }
}
