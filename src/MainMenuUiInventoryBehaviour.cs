using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Вешается в инвентарь.
/// </summary>
public class MainMenuUiInventoryBehaviour : MainMenuUiPanelBase {
    /// <summary>
    /// Слот основного оружия.
    /// </summary>
    public MainMenuUiInventorySlot PrimarySlot;

    /// <summary>
    /// Слот дополнительного оружия.
    /// </summary>
    public MainMenuUiInventorySlot SecondarySlot;

    /// <summary>
    /// Слот гранаты.
    /// </summary>
    public MainMenuUiInventorySlot GrenadeSlot;

    /// <summary>
    /// Слот аптечки.
    /// </summary>
    public MainMenuUiInventorySlot MedkitSlot;

    /// <summary>
    /// Слот брони.
    /// </summary>
    public MainMenuUiInventorySlot ArmorSlot;

    /// <summary>
    /// Слот ножа.
    /// </summary>
    public MainMenuUiInventorySlot KnifeSlot;

    /// <summary>
    /// Слот шлема.
    /// </summary>
    public MainMenuUiInventorySlot HelmetSlot;

    /// <summary>
    /// Ссылка на MainMenuUiState.
    /// </summary>
    private MainMenuUiState _uiStateBehaviour;

    /// <summary>
    /// Ссылка на скроллвью инвентаря.
    /// </summary>
    private MainMenuUiInventoryScrollView _uiInventoryScrollView;

    /// <summary>
    /// Номер актуального класса персонажа.
    /// </summary>
    private int _currentCharacterId;

    /// <summary>
    /// Номер актуального комплекта в профиле.
    /// </summary>
    private int _selectedKit;

    /// <summary>
    /// Cached lazily by the property below; it stays null when no ThirdPersonEquipmentsBehaviour is
    /// in the scene, and every caller checks for that.
    /// </summary>
    private ThirdPersonEquipmentsBehaviour _personEquipmentsBehaviour;

    /// <summary>
    /// Меняет вид экипировки персонажа на превью.
    /// </summary>
    private ThirdPersonEquipmentsBehaviour PersonEquipmentsBehaviour {
        // The scene is searched again on every access while the cache is null, so a scene without
        // a preview pays a FindObjectOfType call on each use.
        get {
            if (_personEquipmentsBehaviour == null) {
                _personEquipmentsBehaviour = FindObjectOfType<ThirdPersonEquipmentsBehaviour>();
            }
            return _personEquipmentsBehaviour;
        }
    }

    /// <summary>
    /// Assigning always rebuilds every slot and the preview, even when the value is unchanged; this
    /// is how a data refresh redraws the screen.
    /// </summary>
    private int SelectedKit {
        get { return _selectedKit; }
        set {
            _selectedKit = value;
            // общеее обновление интерфейса
            ReloadSlots();
            UpdateCharacterEquipmentBehaviour(_selectedKit);
        }
    }

    /// <summary>
    /// Вызывается для инициализации.
    /// </summary>
    private void Awake()
    {
        // Both references are resolved here, so UpdateSlots in OnEnable depends on Awake having
        // run first, which Unity guarantees for the same object.
        _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
        _uiInventoryScrollView = GetComponent<MainMenuUiInventoryScrollView>();
    }

    /// <summary>
    /// Вызывается при входных данных.
    /// </summary>
    private void UpdateData() {
        // Handler for CoreModel.DataUpdated. It redraws the kit list and slots while keeping the
        // kit that was selected.
        UpdateSlots();
    }

    /// <summary>
    /// Вешается в OnEnable.
    /// </summary>
    private void OnEnable() {
        // The screen is redrawn before subscribing, so it is current on open and then follows
        // later profile changes.
        UpdateSlots();
        // Every subscription here must be matched by the unsubscribe in OnDisable, or a hidden
        // panel would keep rebuilding and handlers would pile up.
        CoreModel.DataUpdated += UpdateData;
    }

    /// <summary>
    /// Обновляет табло с выбором комплектов и табло со слотами.
    /// </summary>
    private void UpdateSlots() {
        // The list is rebuilt before the kit is reselected, so the highlight logic in
        // UpdateSelectedItem sees the new items. It reads _selectedKit as it stood before this
        // call.
        _uiInventoryScrollView.GenerateScrollView();    // обновляем табло с выбором комплектов
        // Reapplies the stored index and refreshes all slots. If the profile now has fewer kits,
        // this index may point past the end.
        SelectKit(_selectedKit);
    }

    /// <summary>
    /// Turns off updates from the profile and returns the shared preview to its default look when
    /// the screen closes.
    /// </summary>
    private void OnDisable() {
        CoreModel.DataUpdated -= UpdateData;
        if (PersonEquipmentsBehaviour != null)
            PersonEquipmentsBehaviour.Reset();
    }

    /// <summary>
    /// Выбор комплекта.
    /// </summary>
    public void SelectKit() {
        // Always falls back to the first kit, index 0.
        SelectedKit = 0;
    }

    /// <summary>
    /// Выбор комплекта.
    /// </summary>
    /// <param name="kit"></param>
    public void SelectKit(int kit)
    {
        SelectedKit = kit;
    }

    /// <summary>
    /// Обновляет состояние превью персонажа.
    /// </summary>
    public void UpdateCharacterEquipmentBehaviour (int kit = 0) 
    {
        // The preview is optional, so the slots still update when it is missing.
        if (PersonEquipmentsBehaviour != null) {
            PersonEquipmentsBehaviour.SetKitCustomization(kit);
        }
    }

    /// <summary>
    /// Перезагружает слоты.
    /// </summary>
    private void ReloadSlots()
    {
        // Reads the backing field that the SelectedKit setter assigned just before this call.
        var currentKit = SelectedKit;
        // загружаем данные
        UpdatePrimarySlot(currentKit);
        UpdateSecondarySlot(currentKit);
        UpdateGrenadeSlot(currentKit);
        UpdateMedkitSlot(currentKit);
        UpdateKnifeSlot(currentKit);
        // Armour and helmet belong to the profile, not the kit, so they take no kit index.
        UpdateArmorSlot();
        UpdateHelmetSlot();
    }

    /// <summary>
    /// Обновляет слот основного оружия.
    /// </summary>
    private void UpdatePrimarySlot(int currentKit) {
        // A slot left unassigned in the inspector fails loudly here instead of throwing a plain
        // null dereference deeper in.
        if (PrimarySlot == null)
            throw new System.NullReferenceException("primary slot is null!");
        // Id 0 means the kit has no primary weapon; the slot then receives null and shows its
        // empty look.
        Kit selectedKit = CoreModel.Profile.GetKitAt(currentKit);
        var weaponId = selectedKit.ContainsSlot(WeaponSlot.Primary)
            ? CoreModel.Profile.GetKitWeapon(currentKit, WeaponSlot.Primary)
            : 0;
        WeaponTemplate weaponTemplate = null;
        if (weaponId != 0)
            weaponTemplate = CoreModel.StaticGameData.GetWeapon(weaponId);
        // создаем предмет, так как он может отсутствовать
        ItemWeapon weaponProfile = null;
        // An item is built from the static template even if the profile does not own the weapon,
        // so the slot still has something to draw.
        if (weaponId != 0)
            weaponProfile = new ItemWeapon(weaponTemplate, CoreModel, ViewSettings);
        PrimarySlot.SetItem(weaponProfile);
    }

    /// <summary>
    /// Обновляет слот дополнительного оружия.
    /// </summary>
    private void UpdateSecondarySlot(int currentKit) {
        if (SecondarySlot == null)
            throw new System.NullReferenceException("secondary slot is null!");

        Kit selectedKit = CoreModel.Profile.GetKitAt(currentKit);
        var weaponId = selectedKit.ContainsSlot(WeaponSlot.Secondary)
            ? CoreModel.Profile.GetKitWeapon(currentKit, WeaponSlot.Secondary)
            : 0;

        WeaponTemplate weaponTemplate = null;
        if (weaponId != 0)
            weaponTemplate = CoreModel.StaticGameData.GetWeapon(weaponId);

        // создаем предмет, так как он может отсутствовать
        ItemWeapon weaponProfile = null;
        if (weaponId != 0)
            weaponProfile = new ItemWeapon(weaponTemplate, CoreModel, ViewSettings);

        SecondarySlot.SetItem(weaponProfile);
    }

    /// <summary>
    /// Обновляет слот оружия ближнего боя.
    /// </summary>
    private void UpdateKnifeSlot(int currentKit) {
        // The message reuses the secondary text, although this check is for the knife slot.
        if (KnifeSlot == null)
            throw new System.NullReferenceException("secondary slot is null!");

        Kit selectedKit = CoreModel.Profile.GetKitAt(currentKit);
        var weaponId = selectedKit.ContainsSlot(WeaponSlot.Melee)
            ? CoreModel.Profile.GetKitWeapon(currentKit, WeaponSlot.Melee)
            : 0;

        WeaponTemplate weaponTemplate = null;
        if (weaponId != 0)
            weaponTemplate = CoreModel.StaticGameData.GetWeapon(weaponId);

        // создаем предмет, так как он может отсутствовать
        ItemWeapon weaponProfile = null;
        if (weaponId != 0)
            weaponProfile = new ItemWeapon(weaponTemplate, CoreModel, ViewSettings);

        KnifeSlot.SetItem(weaponProfile);
    }

    /// <summary>
    /// Обновляет слот гранаты.
    /// </summary>
    private void UpdateGrenadeSlot(int currentKit) {
        if (GrenadeSlot == null)
            throw new System.NullReferenceException("grenade slot is null!");

        Kit selectedKit = CoreModel.Profile.GetKitAt(currentKit);
        var grenadeId = selectedKit.ContainsSlot(WeaponSlot.Throwable)
            ? CoreModel.Profile.GetKitWeapon(currentKit, WeaponSlot.Throwable)
            : 0;

        WeaponTemplate weaponTemplate = null;
        if (grenadeId != 0)
            weaponTemplate = CoreModel.StaticGameData.GetWeapon(grenadeId);

        // создаем предмет, так как он может отсутствовать
        ItemWeapon weaponProfile = null;
        if (grenadeId != 0)
            weaponProfile = new ItemWeapon(weaponTemplate, CoreModel, ViewSettings);

        GrenadeSlot.SetItem(weaponProfile);
    }

    /// <summary>
    /// Обновляет слот аптечки.
    /// </summary>
    private void UpdateMedkitSlot(int currentKit) {
        if (MedkitSlot == null)
            throw new System.NullReferenceException("medkit slot is null!");

        // Medkits use the same kit-weapon lookup as weapons, but the template comes from the item
        // table, not the weapon table.
        Kit selectedKit = CoreModel.Profile.GetKitAt(currentKit);
        var medkitId = selectedKit.ContainsSlot(WeaponSlot.Medkit)
            ? CoreModel.Profile.GetKitWeapon(currentKit, WeaponSlot.Medkit)
            : 0;

        // создаем аптечку, так как она может отсутствовать
        ItemMedkit medkit = null;
        if (medkitId != 0) {
            var medkitTemplate = CoreModel.StaticGameData.GetItem(medkitId);
            medkit = new ItemMedkit(medkitTemplate, CoreModel, ViewSettings);
        }
        MedkitSlot.SetItem(medkit);
    }

    /// <summary>
    /// Обновляет слот брони.
    /// </summary>
    private void UpdateArmorSlot() 
    {
        if (ArmorSlot == null)
            throw new System.NullReferenceException("armor slot is null!");
        // на случай если нет брони, а есть персонализация
        if (CoreModel.Profile.HasArmor()){
            // The armour id is used directly as an index into ArmorTemplates; an id with no entry
            // throws.
            int activeArmor = CoreModel.Profile.EquippedArmor.Id;
            ItemArmor armor = new ItemArmor(CoreModel.StaticGameData.ArmorTemplates[activeArmor], CoreModel, ViewSettings);
            ArmorSlot.SetItem(armor);
        } else {
            ArmorSlot.SetEmptyInterface();
        }
    }

    /// <summary>
    /// Обновляет слот шлема.
    /// </summary>
    private void UpdateHelmetSlot() {
        if (HelmetSlot == null)
            throw new System.NullReferenceException("helmet slot is null!");
        // на случай если нет брони, а есть персонализация
        if (CoreModel.Profile.HaveHead()) {
            int activeHelmet = CoreModel.Profile.HelmetId;
            ItemHelmet helmet = new ItemHelmet(CoreModel.StaticGameData.PersonCustomizeTemplates[activeHelmet], CoreModel, ViewSettings);
            HelmetSlot.SetItem(helmet);
        } else {
            HelmetSlot.SetEmptyInterface();
        }
    }

    /// <summary>
    /// Перебрасывает на магазин.
    /// </summary>
    public void OnCallWeaponShop()
    {
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.WeaponShop, true);
    }

    /// <summary>
    /// Перебрасывает на основное меню.
    /// </summary>
    public override void ReturnBack()
    {
        // The base class runs first, then the menu switches to the main screen.
        base.ReturnBack();
        _uiStateBehaviour.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu, true);
    }

    /// <summary>
    /// Gives the index the screen last stored, whether or not that kit exists.
    /// </summary>
    public int GetSelectedKitProfile() 
    {
        return _selectedKit;
    }
}
