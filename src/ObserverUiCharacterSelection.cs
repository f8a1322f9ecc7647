/*
 * One kit entry on the observer screen. Assigning Kit relabels it with a one-based kit number and
 * refreshes its primary weapon icon, which turns red and shows a repair button when the kit cannot
 * be used. Repair totals the cost of every repairable weapon in the kit, asks for confirmation in
 * the message box, then sends one purchase per damaged weapon and refreshes on each reply.
 * Selection goes through ObserverUiBehaviour, which deselects all entries before this one marks
 * itself selected.
 */
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class ObserverUiCharacterSelection : LegionBehaviour {
    private int _kitProfile;

    public ObserverUiBehaviour Observer;
    public Text CharacterNameText;

    public int Kit {
        get { return _kitProfile; }
        // Setting the kit refreshes the label and icon at once; kit 0 shows as Kit 1.
        set {
            _kitProfile = value;
            OnKitChanged(_kitProfile);
        }
    }

    public Image CharactedSelectionImage;
    public Image CharactedSelectionImage2;

    public Image CharactedCustomizationImage;

    public Image PrimaryWeaponImage;

    public Button CustomizationButton;
    public Button RepairButton;

    public RectTransform GrenadeRectTransform;
    public Button GrenadeAddButton;
    public Image GrenadeIcon;
    public Text GrenadeCountText;

    public string ClassName {
        get { return ScriptLocalization.Get("Kit") + " " + (Kit + 1); }
    }

    private NetworkPlayer _player;

    private MainMenuUiMessageBox _messageBox;
    private MainMenuUiShopBehaviour _shopBehaviour;

    private NetworkPlayer Player {
        get {
            if (_player == null) {
                _player = Utilities.GetCurrentPlayerController();
            }
            return _player;
        }
    }

    private void OnEnable() {
        UpdateKit();
    }

    private void Awake() {
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = FindObjectOfType<MainMenuUiShopBehaviour>();
    }

    private void OnKitChanged(int kit) {
        CharacterNameText.text = ScriptLocalization.Get("Kit") + " " + (kit + 1);
        UpdateKit();
    }

    public void UpdateKit() {
        // Empty kits keep their previous visuals, since no weapon lookup is attempted.
        if (CoreModel.Profile.KitList[Kit].IsEmpty()) {
            return;
        }
        var primaryWeaponId = CoreModel.Profile.GetKitWeapon(Kit, WeaponSlot.Primary);

        bool isBroken = IsKitBroken();

        PrimaryWeaponImage.color = isBroken ? Color.red : Color.white;

        PrimaryWeaponImage.sprite = ViewSettings.GetWeaponViewDataById(primaryWeaponId).WeaponShopSprite;

        RepairButton.gameObject.SetActive(isBroken);
    }

    public bool IsKitBroken() {
        return !CoreModel.Profile.GetKitAt(Kit).CanUseKitAt(CoreModel);
    }

    public void OnRepairButtonCall() {
        var cost = 0;
        var kit = CoreModel.Profile.GetKitAt(Kit).GetItems();
        // The slot index is cast to WeaponSlot, so item positions are read as slots; empty ids (0)
        // and the medkit slot are skipped.
        for (var slot = 0; slot < kit.Count; slot++) {
            var weaponSlot = (WeaponSlot) slot;
            var weaponId = kit[slot];

            if (weaponId == 0 || weaponSlot == WeaponSlot.Medkit) {
                continue;
            }

            var weaponProfile = CoreModel.Profile.GetWeapon(weaponId);

            if (!CoreModel.Shop.CanRepairWeapon(weaponProfile.Id)) {
                continue;
            }

            var repairOffer = CoreModel.Shop.GetRepairOffer(weaponProfile.Id);

            // Cost scales with missing durability and rounds up: durability 0.25 at price 10 gives
            // ceil(7.5) = 8, and full durability adds 0.
            var repairCost = Mathf.CeilToInt((1f - weaponProfile.Durability) * repairOffer.Price);
            cost += repairCost;
        }

        // The count and three localized forms go to GetDeclension to choose the currency word;
        // confirming calls OnRepairWeapon.
        _messageBox.ShowMessageBox(ScriptLocalization.Get("RepairingMessage"),
            ScriptLocalization.Get("RepairingAllKitWeaponsMessage") + " <size=40>" + cost + "</size> " +
            Utilities.GetDeclension(cost
                , ScriptLocalization.Get("credits1")
                , ScriptLocalization.Get("credits2")
                , ScriptLocalization.Get("credits3"))
            + "?", MainMenuUiMessageBoxType.MessageChoose, OnRepairWeapon, true);
    }

    private void OnRepairWeapon() {
        var kit = CoreModel.Profile.GetKitAt(Kit).GetItems();
        for (var slot = 0; slot < kit.Count; slot++) {
            var weaponSlot = (WeaponSlot) slot;
            var weaponId = kit[slot];

            if (weaponId == 0 || weaponSlot == WeaponSlot.Medkit) {
                continue;
            }

            var weaponProfile = CoreModel.Profile.GetWeapon(weaponId);

            if (!CoreModel.Shop.CanRepairWeapon(weaponProfile.Id)) {
                continue;
            }

            // Unlike the cost pass, fully durable weapons are skipped here, so no purchase is sent
            // for them.
            if (weaponProfile.Durability >= 1f) {
                continue;
            }

            var repairOffer = CoreModel.Shop.GetRepairOffer(weaponProfile.Id);
            // Each purchase callback reruns OnKitChanged, which refreshes the icon and the repair
            // button.
            _shopBehaviour.BuyItemRequest(repairOffer, offer => { OnKitChanged(Kit); });
        }
    }

    private void OnDisable() {
        // Closes any open message box, such as a pending repair confirmation, when the entry is
        // hidden.
        _messageBox.StateMessageBox(false);
    }

    public void OnSelection() {
        if (Observer != null) {
            Observer.OnKitSelected(_kitProfile);
        }

        IsSelected = true;
    }

    public void Deselect() {
        IsSelected = false;
    }

    private bool _isSelected;

    public bool IsSelected {
        get { return _isSelected; }
        private set {
            _isSelected = value;

            // The colors invert between states: the label turns black when selected, while the
            // selection images turn white.
            CharacterNameText.color = !_isSelected ? Color.white : Color.black;
            CharactedSelectionImage.color = _isSelected ? Color.white : Color.black;

            CharactedSelectionImage2.gameObject.SetActive(_isSelected);

            CharactedCustomizationImage.color = _isSelected ? Color.white : Color.black;
        }
    }
}
