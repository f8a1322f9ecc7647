/*
 * Builds the main menu's chest list and runs the flow for opening a chest. On enable, the panel
 * subscribes to CoreModel.Quark.OpenChestSucces. It then rebuilds one ChestUiItem per chest
 * template from the profile's Limited and Unlimited chests, plus a Daily entry and, once the
 * tutorial is complete, an Ads entry. Every tap goes through OpenTheChest, which does one of three
 * things: asks to skip the open time, shows the chest window, or sends an open request. The
 * success event then plays the reveal animation and fills the reward panel. _lastOpenedChest ties
 * the request, the window and the reward together, and CloseChest rebuilds the list so counts and
 * statuses are fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.Dom;
using I2.Loc;
using CaltaTix.Legion;
using System.Globalization;

public class MainMenuUIChestBonusBehaviour : MainMenuUiPanelBase
{
    /// <summary>
    /// Shown again at the end of every rebuild of the list.
    /// </summary>
    public GameObject _chestAddChestButton;

    /// <summary>
    /// The scene object that each chest entry is cloned from. GenerateChestItems deactivates it so
    /// that only the clones are visible.
    /// </summary>
    public ChestUiItem _chestItemTemplate;

    /// <summary>
    /// Parent transform of the cloned chest entries.
    /// </summary>
    public RectTransform _chestScroll;

    /// <summary>
    /// UpdateScroll sets this to 1 after each rebuild.
    /// </summary>
    public Scrollbar _scrollBar;

    /// <summary>
    /// Its "Open" bool is reset to false before the window is shown, and toggled false then true
    /// when a reward arrives.
    /// </summary>
    [Header("Chest Window")]
    public Animator _chestOpenAnimation;

    public RectTransform _chestOpenWindow;

    public Image _openedChestIcon;

    public Image _chestOpenItemIcon;

    public Text _chestOpenItemName;

    public Text _chestOpenItemValue;

    /// <summary>
    /// Shows the roadmap Count of the selected entry.
    /// </summary>
    public Text _chestOpenRestValues;

    [Header("Sounds")]
    public AudioClip _startOpenSound;
    public AudioClip _startReciveRewardSound;
    public AudioClip _reciveStadartRewardSound;
    public AudioClip _recivePremiumRewardSound;

    /// <summary>
    /// The entry last tapped or opened. OnChestOpened spends from its roadmap, and the window reads
    /// its icon and count from it. It is null until the first tap.
    /// </summary>
    private ChestUiItem _lastOpenedChest;

    private MainMenuUiState _uiState;

    private MainMenuUiMessageBox _messageBox;

    private MainMenuUiShopBehaviour _shopBehaviour;

    /// <summary>
    /// Offer stored by UnlockChestTime and read later by the confirmation callback.
    /// </summary>
    private ShopOffer _lastOffer;

    /// <summary>
    /// Set while the reveal coroutine runs, and cleared by that coroutine, by CloseChest or on
    /// enable. OpenChest ignores requests while it is true.
    /// </summary>
    private bool _isOpenInProgress;

    /// <summary>
    /// Rarity of the last revealed reward, chosen in SetupRewardItem. OnRewardShowed uses it to
    /// pick a sound.
    /// </summary>
    private WeaponStatus _lastOpenedItemStatus;

    /// <summary>
    /// Cleared and refilled by each GenerateChestItems call. It holds one roadmap per profile chest
    /// plus the Daily entry and, optionally, the Ads entry.
    /// </summary>
    private List<ChestRoadMap> _roadMaps = new List<ChestRoadMap>();

    /// <summary>
    /// The live UI entries. Several roadmaps can share one entry when their templates match.
    /// </summary>
    private List<ChestUiItem> _chestUiItems = new List<ChestUiItem>();

    private void Awake()
    {
        // Looked up only if it was not already assigned.
        if (_uiState == null)
        {
            _uiState = FindObjectOfType<MainMenuUiState>();
        }
        _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        _shopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable so that a hidden panel does not react to chest
        // results.
        CoreModel.Quark.OpenChestSucces -= OnChestOpened;
    }

    private void OnEnable()
    {
        // A reveal cut short by disabling the panel would otherwise leave the flag set and block
        // every later OpenChest.
        _isOpenInProgress = false;
        CoreModel.Quark.OpenChestSucces += OnChestOpened;
        GenerateChestItems();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape only acts while the chest window is visible; otherwise the key is ignored
            // here.
            if (_chestOpenWindow.gameObject.activeSelf)
            {
                CloseChest();
            }
        }
    }

    public override void ReturnBack()
    {
        base.ReturnBack();
        // Switches the shared UI state back to the main menu after the base class handles its
        // part.
        _uiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu, true);
    }

    /// <summary>
    /// Destroys the old entries and rebuilds the list from the profile. The order sets the layout:
    /// Limited chests first, then Unlimited, then Daily, then Ads. Each roadmap keeps its index
    /// within its own list, and OpenChest later passes that index to CoreModel.Quark.OpenChest
    /// together with the list type.
    /// </summary>
    private void GenerateChestItems()
    {
        _chestItemTemplate.gameObject.SetActive(value: false);
        DestroyOldChests();
        _roadMaps.Clear();
        // isTutorial is true once the tutorial is complete. Profile chests and the Ads entry
        // appear only then, while Daily always appears.
        bool isTutorial = CoreModel.Profile.IsTutorialComplete;
        if (isTutorial)
        {
            // A null list is skipped the same way as an empty one.
            if (CoreModel.Profile.Chests.Limited != null)
            {
                for (int i = 0; i < CoreModel.Profile.Chests.Limited.Count; i++)
                {
                    ChestProfile chest = CoreModel.Profile.Chests.Limited[i];
                    ChestTemplate template = CoreModel.StaticGameData.GetChest(chest.Id);
                    ShopOffer offer = CoreModel.Shop.GetOpenChestOffer(chest.Id);
                    _roadMaps.Add(new ChestRoadMap(chest, template, offer, ChestLimitedType.Limited, i));
                }
            }

            if (CoreModel.Profile.Chests.Unlimited != null)
            {
                for (int j = 0; j < CoreModel.Profile.Chests.Unlimited.Count; j++)
                {
                    ChestProfile chest2 = CoreModel.Profile.Chests.Unlimited[j];
                    ChestTemplate template2 = CoreModel.StaticGameData.GetChest(chest2.Id);
                    ShopOffer offer2 = CoreModel.Shop.GetOpenChestOffer(chest2.Id);
                    _roadMaps.Add(new ChestRoadMap(chest2, template2, offer2, ChestLimitedType.Unlimited, j));
                }
            }
        }

        // Daily and Ads entries have no profile, template or offer, and use index -1.
        _roadMaps.Add(new ChestRoadMap(null, null, null, ChestLimitedType.Daily, -1));
        if (isTutorial)
        {
            _roadMaps.Add(new ChestRoadMap(null, null, null, ChestLimitedType.Ads, -1));
        }

        foreach (ChestRoadMap map in _roadMaps)
        {
            CreateChest(map);
        }
        _chestAddChestButton.gameObject.SetActive(value: true);
        // Runs after the entries are created so that the scroll position applies to the new
        // content.
        StartCoroutine(UpdateScroll());
    }

    /// <summary>
    /// Sets the scrollbar to 1 now and again 0.1 s later, after the new entries have had frames to
    /// lay out. This way the rebuilt list rests at that end.
    /// </summary>
    private IEnumerator UpdateScroll()
    {
        _scrollBar.value = 1f;
        yield return new WaitForSeconds(0.1f);
        _scrollBar.value = 1f;
    }

    /// <summary>
    /// Daily and Ads roadmaps always get their own entry. Any other roadmap is merged into the
    /// first existing entry whose roadmap has the same template Id. For example, a Limited and an
    /// Unlimited chest of template 7 give one entry holding two roadmaps. If no entry matches, the
    /// template is cloned under _chestScroll.
    /// </summary>
    private void CreateChest(ChestRoadMap roadmap)
    {
        bool create = true;
        if (roadmap._limitedType != ChestLimitedType.Daily && roadmap._limitedType != ChestLimitedType.Ads)
        {
            foreach (ChestUiItem item in _chestUiItems)
            {
                if (item._myRoadMap._template.Id == roadmap._template.Id)
                {
                    item._insideRoadmaps.Add(roadmap);
                    create = false;
                    break;
                }
            }
        }

        if (!create)
        {
            return;
        }
        GameObject chestObj = Instantiate(_chestItemTemplate.gameObject, _chestScroll.transform.position, _chestScroll.transform.rotation) as GameObject;
        chestObj.transform.SetParent(_chestScroll.transform);
        // SetParent keeps the world transform, so the local scale is reset to one afterwards to
        // keep the entry at its designed size.
        chestObj.transform.localScale = Vector3.one;
        chestObj.gameObject.SetActive(value: true);
        ChestUiItem chest = chestObj.GetComponent<ChestUiItem>();
        // A template without a ChestUiItem component is a setup error and is reported immediately.
        if (chest == null)
        {
            throw new NullReferenceException("No scrolview item!");
        }
        // The roadmap is added before SetupChest runs, so the entry already holds it when it is
        // set up.
        chest._insideRoadmaps.Add(roadmap);
        chest.SetupChest(roadmap);
        _chestUiItems.Add(chest);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, but the list is cleared at once so the rebuild
    /// starts from an empty list.
    /// </summary>
    private void DestroyOldChests()
    {
        foreach (ChestUiItem item in _chestUiItems)
        {
            Destroy(item.gameObject);
        }
        _chestUiItems.Clear();
    }

    /// <summary>
    /// Dispatches a tap by status. DISABLED and NONE are ignored. OPENPROGRESS asks the entry to
    /// skip its remaining time. ENABLED and READY either show the chest window or send an open
    /// request directly.
    /// </summary>
    public void OpenTheChest(ChestUiItem chest)
    {
        if (chest.Status == ChestStatus.DISABLED || chest.Status == ChestStatus.NONE)
        {
            return;
        }
        switch (chest.Status)
        {
            case ChestStatus.OPENPROGRESS:
                chest.TrySkipOpenTime();
                break;
            case ChestStatus.ENABLED:
            case ChestStatus.READY:
                {
                    ChestTemplate template = chest._myRoadMap._template;
                    bool isBattleChest = false;
                    if (template != null)
                    {
                        // A null template, as on Daily and Ads entries, counts as not a battle
                        // chest.
                        isBattleChest = template.Type == ChestType.BATTLE || template.Type == ChestType.BATTLEEPICBATTLE;
                    }
                    // A battle chest that is ENABLED but not yet started is refused with a warning
                    // while any entry reports IsOpeningInProgress.
                    if (chest.Status == ChestStatus.ENABLED && isBattleChest)
                    {
                        bool allClosed = true;
                        {
                            foreach (ChestUiItem item in _chestUiItems)
                            {
                                if (item.IsOpeningInProgress()) allClosed = false;
                            }
                        }
                        if (!allClosed)
                        {
                            _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning", false), ScriptLocalization.Get("CanOpenChestWhenOpenInProgress", false), MainMenuUiMessageBoxType.Message, null, showExitButton: true);
                            return;
                        }
                    }
                    // && binds tighter than ||, so the window opens in four cases: a READY battle
                    // chest, any Daily entry, any Ads entry, or an ENABLED gold chest. For
                    // example, an ENABLED battle chest with nothing else opening skips the window
                    // and goes straight to OpenChest.
                    bool isShow = chest.Status == ChestStatus.READY && isBattleChest || chest._myRoadMap._limitedType == ChestLimitedType.Daily || chest._myRoadMap._limitedType == ChestLimitedType.Ads || chest.Status == ChestStatus.ENABLED && chest._myRoadMap._template.Type == ChestType.GOLD;
                    if (isShow)
                    {
                        OpenChestWindow(chest);
                    }
                    else
                    {
                        OpenChest(chest);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Sends the open request for an entry. The result comes back through the OpenChestSucces event
    /// to OnChestOpened.
    /// </summary>
    private void OpenChest(ChestUiItem chest)
    {
        if (_isOpenInProgress)
        {
            return;
        }
        // Profile chests need a profile whose Count is above zero, and every entry needs a roadmap
        // Count above zero. If either check fails, the window is closed and the list rebuilt
        // instead of sending a request.
        if (chest._myRoadMap._limitedType != ChestLimitedType.Daily && chest._myRoadMap._limitedType != ChestLimitedType.Ads && (chest._myRoadMap._profile == null || chest._myRoadMap._profile.Count <= 0))
        {
            CloseChest();
            return;
        }
        if (chest._myRoadMap.Count <= 0)
        {
            CloseChest();
            return;
        }
        // Stored before the request so that OnChestOpened knows which roadmap to spend from.
        _lastOpenedChest = chest;
        // Ads and Daily use the free call, each with its own fixed argument. Profile chests send
        // their list index and list type.
        if (chest._myRoadMap._limitedType == ChestLimitedType.Ads)
        {
            CoreModel.Quark.OpenChestFree(4);
        }
        else if (chest._myRoadMap._limitedType == ChestLimitedType.Daily)
        {
            CoreModel.Quark.OpenChestFree(0);
        }
        else
        {
            CoreModel.Quark.OpenChest(chest._myRoadMap._index, chest._myRoadMap._limitedType);
        }
    }

    /// <summary>
    /// Reopens the entry last shown in the window. It does nothing before the first tap.
    /// </summary>
    public void OpenSelectedChest()
    {
        if (_lastOpenedChest != null)
        {
            OpenChest(_lastOpenedChest);
        }
    }

    public void OpenChestWindow(ChestUiItem chest)
    {
        ScreenFade.FadeOut(0.5f);
        _lastOpenedChest = chest;
        _chestOpenWindow.gameObject.SetActive(value: true);
        _chestOpenAnimation.SetBool("Open", value: false);
        // Shows icon variant 1 before the reveal; SetupRewardItem switches to variant 2.
        UpdateChestUi(1);
    }

    /// <summary>
    /// Sets the icon variant and writes the roadmap's remaining Count. It does nothing when no
    /// chest is selected.
    /// </summary>
    private void UpdateChestUi(int icon)
    {
        if (_lastOpenedChest != null)
        {
            UpdateChestIcon(icon);
            int count = 0;
            count = _lastOpenedChest._myRoadMap.Count;
            if (_chestOpenRestValues != null)
            {
                _chestOpenRestValues.text = count.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    private void UpdateChestIcon(int number = 0)
    {
        // For example, ChestName "Box" with number 2 loads "Chest/Box2", while number 0 or less
        // loads "Chest/Box".
        string path = "Chest/" + _lastOpenedChest._myRoadMap.ChestName + ((number > 0) ? number.ToString(CultureInfo.InvariantCulture) : string.Empty);
        _openedChestIcon.sprite = Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// StartCoroutine runs PlayAnimations up to its first wait before returning. OnSpend therefore
    /// still runs before SetupRewardItem, so the remaining count shown with the reward already
    /// includes this opening.
    /// </summary>
    private void OnChestOpened(int itemId, int count, int type)
    {
        StartCoroutine(PlayAnimations(itemId, count, type));
        if (_lastOpenedChest != null)
        {
            _lastOpenedChest._myRoadMap.OnSpend();
        }
    }

    /// <summary>
    /// Holds _isOpenInProgress for about 0.5 s. "Open" is set false and then true on separate waits
    /// so the animator sees a change even if the value was left true.
    /// </summary>
    private IEnumerator PlayAnimations(int itemId, int count, int type)
    {
        _isOpenInProgress = true;
        yield return new WaitForSeconds(0.05f);
        _chestOpenAnimation.SetBool("Open", value: false);
        yield return new WaitForSeconds(0.05f);
        _chestOpenAnimation.SetBool("Open", value: true);
        // type arrives from the event as an int and is read as a UserRewardType. The event's
        // itemId becomes the value argument.
        UserRewardType bonusType = (UserRewardType)type;
        SetupRewardItem(bonusType, itemId, count);
        yield return new WaitForSeconds(0.4f);
        _isOpenInProgress = false;
    }

    /// <summary>
    /// Called through MainMenuUIChestWindow.PLayStartOpen. The sound plays only if a clip is
    /// assigned.
    /// </summary>
    public void OnRewardStartOpen()
    {
        if (_startReciveRewardSound != null)
        {
            PW_AudioSys.instance.Play(_startReciveRewardSound, Camera.main.transform);
        }
    }

    /// <summary>
    /// Called through MainMenuUIChestWindow.PlayReciveEvent. Only STANDART rewards get the standard
    /// clip; every other status uses the premium clip.
    /// </summary>
    public void OnRewardShowed()
    {
        AudioClip clip = null;
        switch (_lastOpenedItemStatus)
        {
            case WeaponStatus.STANDART:
                clip = _reciveStadartRewardSound;
                break;
            default:
                clip = _recivePremiumRewardSound;
                break;
        }
        if (clip != null)
        {
            PW_AudioSys.instance.Play(clip, Camera.main.transform);
        }
    }

    /// <summary>
    /// value is an item Id for weapon, item, armor and customize rewards, and an amount for Soft,
    /// Hard and Expirience. count is either a quantity or a length passed to the minute formatters.
    /// Each case fills the name, sprite and value text; anything not found stays empty or null.
    /// </summary>
    public void SetupRewardItem(UserRewardType bonusType, int value, int count)
    {
        // Switches the window to icon variant 2 and refreshes the remaining count.
        UpdateChestUi(2);
        // Default status. Only the weapon and customize cases change it.
        _lastOpenedItemStatus = WeaponStatus.STANDART;
        string valueString = string.Empty;
        string nameString = string.Empty;
        Sprite sprite = null;
        switch (bonusType)
        {
            case UserRewardType.Premium:
                {
                    nameString = ScriptLocalization.Get("PREMIUM", false);
                    sprite = Resources.Load<Sprite>("Premium/PremiumIco");
                    valueString = Utilities.MinutsToShortTimeStringNoColor(count);
                    break;
                }
            case UserRewardType.Grenade:
            case UserRewardType.UserWeapon:
            case UserRewardType.RentWeapon:
                {
                    // Without view settings or static data, the weapon fields stay empty.
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        WeaponViewSettings viewData = ViewSettings.GetWeaponViewDataById(value);
                        WeaponTemplate template = (!CoreModel.StaticGameData.ContainWeapon(value)) ? null : CoreModel.StaticGameData.GetWeapon(value);
                        ShopOffer offer = null;
                        if (template != null && template.Category == WeaponCategory.Grenade)
                        {
                            offer = CoreModel.Shop.GetGrenaderOffer(template.Id);
                        }
                        else if (template != null)
                        {
                            CoreModel.Shop.TryGetWeaponOffer(template.Id, out offer);
                        }
                        if (template != null)
                        {
                            nameString = ScriptLocalization.Get("Weapons/WeaponName" + template.Name);
                            valueString = ScriptLocalization.Get("Weapons/WeaponDescription" + template.Name);
                            // A LEGENDARY weapon keeps its status. Any other weapon becomes
                            // PREMIUM when its shop offer costs Hard currency, and otherwise keeps
                            // its template status. A missing offer is only logged.
                            _lastOpenedItemStatus = template.Status;
                            if (_lastOpenedItemStatus != WeaponStatus.LEGENDARY)
                            {
                                if (offer == null)
                                {
                                    Debug.LogError("no offer for weapon: " + template.Name);
                                }
                                else if (offer.Currency == ShopCurrency.Hard)
                                {
                                    _lastOpenedItemStatus = WeaponStatus.PREMIUM;
                                }
                            }
                        }
                        if (viewData != null)
                        {
                            sprite = viewData.WeaponShopSprite;
                        }
                        // For example, a grenade with count 3 ends its text with " x3". Rent
                        // weapons get the formatted rent time instead.
                        if (bonusType == UserRewardType.Grenade)
                        {
                            valueString = valueString + " x" + count.ToString(CultureInfo.InvariantCulture);
                        }
                        else if (bonusType == UserRewardType.RentWeapon)
                        {
                            valueString = valueString + " " + Utilities.MinutsToShortTimeStringNoColorNoSize(count);
                        }
                    }
                    break;
                }
            case UserRewardType.Item:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        ItemViewData viewData2 = ViewSettings.GetItemViewDataById(value);
                        ItemTemplate template2 = (!CoreModel.StaticGameData.ContainItem(value)) ? null : CoreModel.StaticGameData.GetItem(value);
                        if (template2 != null)
                        {
                            nameString = ScriptLocalization.Get("Weapons/WeaponName" + template2.Name);
                            valueString = ScriptLocalization.Get("Weapons/WeaponDescription" + template2.Name);
                        }
                        if (viewData2 != null && viewData2.ViewSettings != null)
                        {
                            sprite = viewData2.ViewSettings.WeaponShopSprite;
                        }
                        // Appended even when no template was found, which leaves just " x" and the
                        // count.
                        valueString = valueString + " x" + count.ToString(CultureInfo.InvariantCulture);
                    }
                    break;
                }
            case UserRewardType.Armor:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        ArmorViewData viewData3 = ViewSettings.GetArmorViewDataById(value);
                        ArmorTemplate template3 = (!CoreModel.StaticGameData.ContainArmor(value)) ? null : CoreModel.StaticGameData.GetArmorTemplate(value);
                        if (template3 != null)
                        {
                            nameString = ScriptLocalization.Get("Armor/" + template3.Name);
                        }
                        if (viewData3 != null && viewData3.ViewSettings != null)
                        {
                            sprite = viewData3.ViewSettings.WeaponShopSprite;
                        }
                        // For armor, count is shown as a time, not as a quantity.
                        valueString = Utilities.MinutsToShortTimeStringNoColor(count);
                    }
                    break;
                }
            case UserRewardType.CustomizeItem:
                {
                    if (!(ViewSettings == null) && CoreModel != null && CoreModel.StaticGameData != null)
                    {
                        PersonalViewData viewData4 = ViewSettings.GetPersonalViewDataById(value);
                        PersonCustomizeTemplate template4 = (!CoreModel.StaticGameData.PersonCustomizeTemplates.ContainsKey(value)) ? null : CoreModel.StaticGameData.GetPersonalItem(value);
                        if (viewData4 != null && template4 != null)
                        {
                            nameString = ScriptLocalization.Get("Helmet/" + template4.Name);
                        }
                        if (viewData4 != null && viewData4.ViewSettings != null)
                        {
                            sprite = viewData4.ViewSettings.WeaponShopSprite;
                        }
                        // Customize items are always shown as premium when the data is available.
                        _lastOpenedItemStatus = WeaponStatus.PREMIUM;
                    }
                    break;
                }
            case UserRewardType.Soft:
            case UserRewardType.Hard:
                {
                    bool hard = bonusType == UserRewardType.Hard;
                    nameString = (hard ? ScriptLocalization.Get("Gold", false) : ScriptLocalization.Get("CREDITS", false));
                    // The icon is chosen from the amount and the currency. For example, a value of
                    // 250 is shown as "+250".
                    sprite = Utilities.GetCurrencyIconAsMoneyCount(value, (ShopCurrency)(hard ? 1 : 0));
                    valueString = "+" + value.ToString(CultureInfo.InvariantCulture);
                    break;
                }
            case UserRewardType.Expirience:
                {
                    nameString = ScriptLocalization.Get("ExpiriencesBonusChest", false);
                    sprite = Resources.Load<Sprite>("Expiriences/" + 0);
                    valueString = Utilities.ConvertToPriceString(value);
                    break;
                }
        }
        // Adds a coloured status tag after the name; STANDART adds none.
        switch (_lastOpenedItemStatus)
        {
            case WeaponStatus.PREMIUM:
                nameString = nameString + " <color=#ffba00>" + ScriptLocalization.Get("PREMIUMSTATUS", false) + "</color>";
                break;
            case WeaponStatus.LEGENDARY:
                nameString = nameString + " <color=magenta>" + ScriptLocalization.Get("LEGENDARYSTATUS", false) + "</color>";
                break;
        }
        _chestOpenItemName.text = nameString;
        _chestOpenItemIcon.sprite = sprite;
        _chestOpenItemValue.text = valueString;
    }

    /// <summary>
    /// Also called from Escape and when OpenChest finds nothing left to open. The rebuild refreshes
    /// every entry after a spend or a purchase.
    /// </summary>
    public void CloseChest()
    {
        ScreenFade.FadeOut(0.5f);
        _chestOpenAnimation.SetBool("Open", value: false);
        _chestOpenWindow.gameObject.SetActive(value: false);
        _isOpenInProgress = false;
        GenerateChestItems();
    }

    /// <summary>
    /// Returns the list itself, not a copy. It is cleared and refilled by each rebuild, and the old
    /// entries are destroyed.
    /// </summary>
    public List<ChestUiItem> GetAllChest()
    {
        return _chestUiItems;
    }

    /// <summary>
    /// Looks up the price for skipping the open time of the entry's template, and throws when there
    /// is no offer. It then asks for confirmation, keeping the offer in _lastOffer for the
    /// callback.
    /// </summary>
    public void UnlockChestTime(ChestUiItem item)
    {
        _lastOffer = CoreModel.Shop.GetOpenChestOffer(item._myRoadMap._template.Id);
        if (_lastOffer == null)
        {
            throw new NullReferenceException("Chest cant open, becuse offer is null");
        }
        _messageBox.ShowMessageBox(ScriptLocalization.Get("Warning", false), Utilities.Format(ScriptLocalization.Get("ConfirmOpenCase"), _lastOffer.Price), MainMenuUiMessageBoxType.MessageChoose, OnClickOkayUnlockChestTime);
    }

    private void OnClickOkayUnlockChestTime()
    {
        // Buys the offer stored by UnlockChestTime through the shop behaviour on the same object.
        _shopBehaviour.BuyItemRequest(_lastOffer, OnBuySuccess);
    }

    private void OnBuySuccess(ShopOffer offer)
    {
        // Only logs the success.
        Debug.Log("SUCCES");
    }

    /// <summary>
    /// Finds the transfer manager on each call and moves to the PremiumMenu state with no
    /// preselected item.
    /// </summary>
    public void OpenChestShop()
    {
        MainMenuUiTransferManager transferManager = FindObjectOfType<MainMenuUiTransferManager>();
        transferManager.TrasnferToBuyChest(null, MainMenuUiState.UserInterfaceState.PremiumMenu);
    }
}
