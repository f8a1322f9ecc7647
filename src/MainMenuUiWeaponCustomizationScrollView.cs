/*
 * Fills a scroll list with either camouflages or gadgets for the weapon open in the customization
 * screen. The customization behaviour's holder slot decides which kind is shown.
 * GenerateScrollView builds the list, filtering templates by what the weapon allows, what the
 * profile owns and what the shop offers, and then calls UpdateSelectedList and MarkUsedItem.
 * Picking an item installs its template on the current weapon and moves the equipped mark. Both
 * scene objects are found lazily and cached, and every method works on the base class's
 * _scrollViewItems list.
 */
using System;
using CaltaTix.Legion.Dom;
using UnityEngine;
using System.Linq;

public class MainMenuUiWeaponCustomizationScrollView : MainMenuUiScrollViewBehaviour
{
    private WeaponCustomizationController _weaponCustomization;
    private MainMenuUiWeaponCustomizationBehaviour _weaponCustomizationBehaviour;

    /// <summary>
    /// Looks up the controller in the scene on first use and caches it. The search runs again only
    /// while the cached reference compares equal to null, which for Unity objects also covers
    /// destroyed ones.
    /// </summary>
    private WeaponCustomizationController WeaponCustomization
    {
        get
        {
            if (_weaponCustomization == null)
            {
                _weaponCustomization = FindObjectOfType<WeaponCustomizationController>();
            }
            return _weaponCustomization;
        }
    }

    /// <summary>
    /// Same lazy lookup for the behaviour whose UserCustomizationHolder decides whether this list
    /// shows camouflages or the gadgets of one slot.
    /// </summary>
    private MainMenuUiWeaponCustomizationBehaviour WeaponCustomizationBehaviour
    {
        get
        {
            //SEARCH WEAPONCUSTOMIZATIONBEHAVIOUR
            if (_weaponCustomizationBehaviour == null)
            {
                _weaponCustomizationBehaviour = FindObjectOfType<MainMenuUiWeaponCustomizationBehaviour>();
            }
            return _weaponCustomizationBehaviour;
        }
    }

    /// <summary>
    /// Linear scan that returns the first item whose gadget equals template by ==, or null when
    /// none matches. It only finds the item and does not change the selection.
    /// </summary>
    public MainMenuUiScrollViewItem SelectScrollViewItemByGadgetTemplate(GadgetTemplate template)
    {
        foreach (var scrollViewItem in _scrollViewItems)
        {
            if (scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>().Gadget == template)
            {
                return scrollViewItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Camouflage counterpart of the gadget lookup, with the same first-match and null-on-miss
    /// behaviour.
    /// </summary>
    public MainMenuUiScrollViewItem SelectScrollViewItemByCamouflate(CamouflageTemplate template)
    {
        foreach (var scrollViewItem in _scrollViewItems)
        {
            if (scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>().Camouflage == template)
            {
                return scrollViewItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Base handling runs first. Then the picked template is installed on the open weapon: the
    /// camouflage when the holder is Camo, otherwise the item's gadget, in both cases with true as
    /// the second argument. MarkUsedItem follows so the equipped mark moves to the newly installed
    /// item.
    /// </summary>
    protected override void OnScrollViewChangeItem(MainMenuUiScrollViewItem selectedItem)
    {
        base.OnScrollViewChangeItem(selectedItem);

        if (WeaponCustomizationBehaviour.UserCustomizationHolder == GadgetSlot.Camo)
        {
            WeaponCustomization.CurrentWeaponCustomizationBehaviour.InstallCamouflage(selectedItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>().Camouflage, true);
        }
        else
        {
            WeaponCustomization.CurrentWeaponCustomizationBehaviour.InstallGadget(selectedItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>().Gadget, true);
        }

        MarkUsedItem();
    }

    /// <summary>
    /// Clears IsSelected on every item. When avoidGadget is given, it then records the first item
    /// carrying that gadget as SelectedWeaponShopScrollItem. UpdateSelectedList calls it with no
    /// argument, so only the clearing happens there.
    /// </summary>
    protected void DeselectScrollViewItems(GadgetTemplate avoidGadget = null)
    {
        foreach (var scrollViewItem in _scrollViewItems)
        {
            scrollViewItem.IsSelected = false;
        }

        if (avoidGadget == null)
        {
            return;
        }
        
        foreach (var scrollViewItem in _scrollViewItems)
        {
            // This is a direct cast, so an item of another type here throws InvalidCastException
            // instead of being skipped.
            var tScrollViewItem = (MainMenuUiWeaponCustomizationScrollViewItem) scrollViewItem;
            if (tScrollViewItem.Gadget == avoidGadget)
            {
                SelectedWeaponShopScrollItem = tScrollViewItem;
                break;
            }
        }
    }

    /// <summary>
    /// The base call runs before either list generator, and the generator then appends its items to
    /// _scrollViewItems.
    /// </summary>
    public override void GenerateScrollView()
    {
        base.GenerateScrollView();

        if (WeaponCustomizationBehaviour.UserCustomizationHolder == GadgetSlot.Camo)
        {
            GenerateCamouflageList();
        }
        else
        {
            GenerateGadgetList();
        }

    }

    /// <summary>
    /// Builds camouflage items from the allowed camouflages, sorted by name with the default one
    /// forced to the front. Only camouflages that are owned, default, or on sale for this weapon
    /// are kept.
    /// </summary>
    private void GenerateCamouflageList()
    {
        var currentItem = WeaponCustomization.CurrentItem;

        // A medkit has no camouflages, so nothing is added and the selection and equipped refresh
        // are skipped as well.
        if (currentItem.GetSlot() == WeaponSlot.Medkit)
        { //HACK
            return;
        }

        var weaponTemplate = WeaponCustomization.CurrentItem.GetWeaponTemplate();
        var weaponProfile = CoreModel.Profile.GetWeapon(weaponTemplate.Id);

        var camoTemplateIds = weaponTemplate.AllowedCamouflages;
        var camoTemplates = camoTemplateIds.Select(camoId => CoreModel.StaticGameData.GetCamouflage(camoId));

        var resultCamoTemplates = camoTemplates.OrderBy(go => go.Name).ToList();

        // Inserting after the sort keeps the default camouflage first whatever its name. For
        // example, allowed Tiger and Arctic become Default, Arctic, Tiger.
        resultCamoTemplates.Insert(0, CamouflageTemplate.Default);

        foreach (var camoTemplate in resultCamoTemplates)
        {
            // The default camouflage counts as owned even when the profile does not list it.
            var isHave = weaponProfile.HaveCamouflage(camoTemplate.Id) || camoTemplate.IsDefault;
            var shopOffer = CoreModel.Shop.GetCamouflageOffer(camoTemplate.Id, weaponTemplate.Id);
            // Camouflages that are neither owned nor offered in the shop are left out entirely,
            // whereas gadgets stay in their list as blocked items.
            var havePermition = shopOffer != null || camoTemplate.IsDefault || isHave;

            if (!havePermition)
            {
                continue;
            }

            // The clone starts at the scroll view's position and rotation. After parenting,
            // localScale is reset to one, because SetParent keeps the world scale by default and
            // would otherwise adjust the local scale.
            var scrollViewItemGameObject = Instantiate(_scrollViewItem.gameObject, _scrollView.transform.position, _scrollView.transform.rotation) as GameObject;
            scrollViewItemGameObject.transform.SetParent(_scrollView.transform);
            scrollViewItemGameObject.transform.localScale = Vector3.one;
            scrollViewItemGameObject.gameObject.SetActive(true);

            var tScrollViewItem = scrollViewItemGameObject.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();

            if (tScrollViewItem == null)
            {
                throw new NullReferenceException("No scrolview item!");
            }

            tScrollViewItem.Camouflage = camoTemplate;

            // IsBlocked is written only for non-default camouflages, so the default item keeps
            // whatever value the cloned template had.
            if (!tScrollViewItem.Camouflage.IsDefault)
            {
                tScrollViewItem.IsBlocked = !isHave;
            }

            _scrollViewItems.Add(tScrollViewItem);
        }

        // Selection is resolved before the equipped marks, and both read the camouflage currently
        // installed on the weapon.
        UpdateSelectedList();

        MarkUsedItem();
    }

    /// <summary>
    /// Builds gadget items for the current holder slot, ordered by SortGadgetTemplates. Gadgets of
    /// other slots are skipped, and so are slots the weapon template cannot customize.
    /// </summary>
    private void GenerateGadgetList()
    {
        var currentItem = WeaponCustomization.CurrentItem;

        if (currentItem.GetSlot() == WeaponSlot.Medkit)
        { //HACK
            return;
        }

        var weaponTemplate = WeaponCustomization.CurrentItem.GetWeaponTemplate();

        var weaponId = weaponTemplate.Id;

        var allowedGadgets = weaponTemplate.AllowedGatgets;

        var gadgets =
            allowedGadgets.Select(id => CoreModel.StaticGameData.GetGadget(id)).ToList();

        // Wrapping the method in a Func lets OrderBy use it as the key selector. OrderBy is
        // stable, so templates with equal keys keep their allowed-list order.
        Func<GadgetTemplate, int> gadgetSorter = SortGadgetTemplates;

        gadgets = gadgets.OrderBy(gadgetSorter).ToList();

        foreach (var gadget in gadgets)
        {
            var shopOffer = CoreModel.Shop.GetGategetOffer(gadget.Id, weaponId);
            var isHaveShop = shopOffer != null;

            // The profile weapon is asked about ownership only when the profile has the weapon;
            // otherwise isHave stays false.
            var isHaveWeapon = CoreModel.Profile.HaveWeapon(weaponId);
            var isHave = false;

            if (isHaveWeapon)
            {
                var weaponProfile = CoreModel.Profile.GetWeapon(weaponId);
                isHave = weaponProfile.HaveGadget(gadget.Id);
            }
            
            // A gadget is usable if it is owned on this weapon or marked HaveByDefault. A shop
            // offer alone does not unblock it.
            var havePermitions = isHave || gadget.HaveByDefault;

            // The permission work above runs for every gadget, but only gadgets of the open slot
            // get an item.
            if (gadget.Slot != WeaponCustomizationBehaviour.UserCustomizationHolder)
            {
                continue;
            }

            // Slots not listed here, such as Cage, pass through without a customizability check.
            switch (WeaponCustomizationBehaviour.UserCustomizationHolder)
            {
                case GadgetSlot.Sight:
                    if (!weaponTemplate.IsSightCustomizable)
                    {
                        continue;
                    }
                    break;
                case GadgetSlot.Grip:
                    if (!weaponTemplate.IsGripCustomizable)
                    {
                        continue;
                    }
                    break;
                case GadgetSlot.Muzzle:
                    if (!weaponTemplate.IsMuzzleCustomizable)
                    {
                        continue;
                    }
                    break;
                case GadgetSlot.Camo:
                    if (!weaponTemplate.IsCamouflageCustomizable)
                    {
                        continue;
                    }
                    break;
            }

            var scrollViewItemGameObject = Instantiate(_scrollViewItem.gameObject, _scrollView.transform.position, _scrollView.transform.rotation) as GameObject;
            scrollViewItemGameObject.transform.SetParent(_scrollView.transform);
            scrollViewItemGameObject.transform.localScale = Vector3.one;
            scrollViewItemGameObject.gameObject.SetActive(true);

            var tScrollViewItem = scrollViewItemGameObject.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();

            if (tScrollViewItem == null)
            {
                throw new NullReferenceException("No scrolview item!");
            }

            tScrollViewItem.Gadget = gadget;
            tScrollViewItem.IsBlocked = !havePermitions;

            // Offer data applies only when the shop sells this gadget for this weapon. Gadgets
            // without an offer keep the item's default Status and IsLocked.
            if (isHaveShop)
            {
                tScrollViewItem.ShopOffer = shopOffer;

                bool isHaveRequired = false;
                if (isHaveWeapon)
                {
                    var profileWeapon = CoreModel.Profile.GetWeapon(weaponId);
                    isHaveRequired = profileWeapon.HaveGadget(shopOffer.RequiredId);
                }

                // Locked means the offer names a prerequisite gadget (RequiredId above 0) that
                // this weapon lacks. When the profile has no such weapon, any prerequisite counts
                // as missing.
                tScrollViewItem.IsLocked = shopOffer.RequiredId > 0 && !isHaveRequired;

                // Status starts as STANDART and becomes PREMIUM for hard-currency offers.
                // LEGENDARY on the gadget overrides both, so a legendary gadget sold for Hard
                // currency ends up LEGENDARY.
                var status = WeaponStatus.STANDART;
                if (shopOffer.Currency == ShopCurrency.Hard)
                {
                    status = WeaponStatus.PREMIUM;

                }
                if (gadget.Status == WeaponStatus.LEGENDARY)
                {
                    status = WeaponStatus.LEGENDARY;
                }

                tScrollViewItem.Status = status;
            }

            _scrollViewItems.Add(tScrollViewItem);
        }

        UpdateSelectedList();

        MarkUsedItem();
    }

    /// <summary>
    /// Sort key for gadgets. Unsold gadgets sort by their Id, while offered ones sort by 1000 plus
    /// the price, plus 1 when a prerequisite is required. For example, an offer priced 250 with
    /// RequiredId 3 gives 1251, the same offer without a prerequisite gives 1250, and an unsold
    /// gadget with Id 12 gives 12, so it comes first.
    /// </summary>
    private int SortGadgetTemplates(GadgetTemplate template)
    {
        var currentItem = WeaponCustomization.CurrentItem;

        // For a medkit every gadget gets key 0, which leaves the order unchanged.
        if (currentItem.GetSlot() == WeaponSlot.Medkit)
        { //HACK
            return 0;
        }

        var weaponTemplate = WeaponCustomization.CurrentItem.GetWeaponTemplate();

        var weaponId = weaponTemplate.Id;
        
        var shopOffer = CoreModel.Shop.GetGategetOffer(template.Id, weaponId);
        if (shopOffer != null)
        {
            return 1000 + shopOffer.Price + ((shopOffer.RequiredId > 0) ? 1 : 0);
        }

        return template.Id;
    }

    /// <summary>
    /// Marks at most one item as equipped: the first unblocked item whose template matches what the
    /// open weapon has installed. Each of the four gadget collections must hold at least one entry,
    /// because First() throws on an empty sequence.
    /// </summary>
    private void MarkUsedItem()
    {
        if (WeaponCustomization.CurrentWeaponCustomizationBehaviour == null)
        {
            return;
        }

        // All marks are cleared first so that a previously equipped item does not stay marked
        // after a change.
        foreach (var scrollViewItem in _scrollViewItems)
        {
            scrollViewItem.IsEquiped = false;
        }

        foreach (var scrollViewItem in _scrollViewItems)
        {
            var tScrollViewItem = scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();

            if (tScrollViewItem == null)
            {
                continue;
            }

            // Blocked items are never shown as equipped, even when their template is installed.
            if (tScrollViewItem.IsBlocked)
            {
                continue;
            }

            if (WeaponCustomizationBehaviour.UserCustomizationHolder == GadgetSlot.Camo)
            {
                if (tScrollViewItem.Camouflage == WeaponCustomization.CurrentWeaponCustomizationBehaviour._camouflage.Camouflage)
                {
                    tScrollViewItem.IsEquiped = true;
                    break;
                }
            }
            else
            {
                // All four installed gadgets are compared regardless of the holder slot, and the
                // first match ends the search.
                if (tScrollViewItem.Gadget == WeaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget.First().Gadget)
                {
                    tScrollViewItem.IsEquiped = true;
                    break;
                }

                if (tScrollViewItem.Gadget == WeaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget.First().Gadget)
                {
                    tScrollViewItem.IsEquiped = true;
                    break;
                }

                if (tScrollViewItem.Gadget == WeaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget.First().Gadget)
                {
                    tScrollViewItem.IsEquiped = true;
                    break;
                }

                if (tScrollViewItem.Gadget == WeaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget.First().Gadget)
                {
                    tScrollViewItem.IsEquiped = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the price of the weapon offer found under the template's Id, or 0 when
    /// TryGetWeaponOffer finds none.
    /// </summary>
    private int GatgetSorter(GadgetTemplate template)
    {
        ShopOffer shopOffer = null;
        var isHave = CoreModel.Shop.TryGetWeaponOffer(template.Id, out shopOffer);

        return isHave ? shopOffer.Price : 0;
    }

    /// <summary>
    /// Clears all selections and then selects one item matching what is installed on the open
    /// weapon, or a fallback item when nothing is installed. If something is installed but no item
    /// carries it, nothing ends up selected.
    /// </summary>
    public void UpdateSelectedList()
    {
        DeselectScrollViewItems();

        if (WeaponCustomizationBehaviour.UserCustomizationHolder == GadgetSlot.Camo)
        {
            var selectedCamo = WeaponCustomization.CurrentWeaponCustomizationBehaviour._camouflage.Camouflage;

            foreach (var scrollViewItem in _scrollViewItems)
            {
                var camoSelectItem = scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();

                // With a camouflage installed, only the matching item is selected. With none
                // installed, the first default item is selected, which GenerateCamouflageList
                // places at index 0.
                if (selectedCamo != null)
                {
                    if (selectedCamo != camoSelectItem.Camouflage)
                        continue;
                    scrollViewItem.IsSelected = true;
                    return;
                }

                if (camoSelectItem.Camouflage.IsDefault)
                {
                    scrollViewItem.IsSelected = true;
                    return;
                }
            }
        }
        else
        {

            foreach (var scrollViewItem in _scrollViewItems)
            {
                // Each pass compares one item against the gadget installed in the open slot.
                if (WeaponCustomization != null)
                {
                    var selectItem = scrollViewItem.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();

                    switch (WeaponCustomizationBehaviour.UserCustomizationHolder)
                    {
                        case GadgetSlot.Sight:

                            var sight = WeaponCustomization.CurrentWeaponCustomizationBehaviour._aimGadget.First().Gadget;

                            if (sight != null && sight == selectItem.Gadget)
                            {
                                selectItem.IsSelected = true;
                                return;
                            }
                            // When the slot is empty, the first item in sort order is selected on
                            // the very first pass, before any gadget is compared.
                            if (sight == null)
                            {
                                _scrollViewItems[0].IsSelected = true;
                                return;
                            }
                            break;
                        case GadgetSlot.Muzzle:

                            var muzzle = WeaponCustomization.CurrentWeaponCustomizationBehaviour._barrelGadget.First().Gadget;

                            if (muzzle != null && muzzle == selectItem.Gadget)
                            {
                                selectItem.IsSelected = true;
                                return;
                            }
                            if (muzzle == null)
                            {
                                _scrollViewItems[0].IsSelected = true;
                                return;
                            }
                            break;
                        case GadgetSlot.Grip:

                            var grip = WeaponCustomization.CurrentWeaponCustomizationBehaviour._holderGadget.First().Gadget;

                            if (grip != null && grip == selectItem.Gadget)
                            {
                                selectItem.IsSelected = true;
                                return;
                            }
                            if (grip == null)
                            {
                                _scrollViewItems[0].IsSelected = true;
                                return;
                            }
                            break;
                        // There is no Camo case here because camouflages take the other branch,
                        // and any other slot selects nothing.
                        case GadgetSlot.Cage:

                            var cage = WeaponCustomization.CurrentWeaponCustomizationBehaviour._cageGadget.First().Gadget;

                            if (cage != null && cage == selectItem.Gadget)
                            {
                                selectItem.IsSelected = true;
                                return;
                            }
                            if (cage == null)
                            {
                                _scrollViewItems[0].IsSelected = true;
                                return;
                            }
                            break;
                    }
                }
            }
        }
    }
}
