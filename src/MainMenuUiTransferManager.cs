/*
 * Takes the player from elsewhere in the main menu straight to a target action: opening a chest,
 * playing the ads chest, buying a chest, or buying currency. Each public method starts a 0.5
 * second screen fade and a coroutine. The coroutine switches MainMenuUiState to the needed screen,
 * waits 0.1 seconds for it to appear, then finds the now-active UI components with
 * FindObjectOfType and drives them. The fixed waits are what make those lookups find the freshly
 * opened screens.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuUiTransferManager : LegionBehaviour
{
    MainMenuUiState _mainMenuUiState;
    /// <summary>
    /// Looked up on first use and cached; the lookup repeats whenever the cached reference compares
    /// equal to null, as a destroyed Unity object does.
    /// </summary>
    MainMenuUiState MainMenuUIState
    {
        get
        {
            if (_mainMenuUiState == null)
            {
                _mainMenuUiState = FindObjectOfType<MainMenuUiState>();
            }
            return _mainMenuUiState;
        }
    }
    
    //Method need for transfer player to chest opening
    public void TrasnferToOpenChest(ChestTemplate template, 
        MainMenuUiState.UserInterfaceState backToState = MainMenuUiState.UserInterfaceState.PremiumMenu, 
        ChestLimitedType limitedType = ChestLimitedType.Limited)
    {
        ScreenFade.FadeOut(0.5f);
        StartCoroutine(TrasnferToOpenChestRoute(template, backToState, limitedType));
    }

    IEnumerator TrasnferToOpenChestRoute(ChestTemplate template, 
        MainMenuUiState.UserInterfaceState backToState, 
        ChestLimitedType limitedType = ChestLimitedType.Limited)
    {
        //Open CHestMenu
        MainMenuUIState.ChangeState(MainMenuUiState.UserInterfaceState.ChestBonus);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        //Find chest menu
        bool allRight = false;
        MainMenuUIChestBonusBehaviour chestMenu = FindObjectOfType<MainMenuUIChestBonusBehaviour>();
        // Ads and Daily chests are matched by limited type alone, so the template is not read on
        // that path; other types are matched by template Id. Only the first match is opened.
        if (limitedType == ChestLimitedType.Ads || limitedType == ChestLimitedType.Daily)
        {
            foreach (var chest in chestMenu.GetAllChest())
            {
                if(chest._myRoadMap._limitedType != limitedType)
                {
                    continue;
                }

                allRight = true;

                //Open chest
                chestMenu.OpenTheChest(chest);
                break;
            }
        }
        else
        {
            foreach (var chest in chestMenu.GetAllChest())
            {
                if (chest._myRoadMap._template.Id != template.Id)
                {
                    continue;
                }

                allRight = true;

                //Open chest
                chestMenu.OpenTheChest(chest);
                break;
            }
        }
        
        // The wait runs only when a chest was opened. It polls once per frame until the opening
        // window is deactivated, so the state change below happens after the player closes it.
        if (allRight)
        {
            yield return new WaitForSeconds(0.1f);
            //Wait while going to close opening chest window
            while (chestMenu._chestOpenWindow.gameObject.activeSelf)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        //Back to premium
        if (backToState != MainMenuUiState.UserInterfaceState.Nothing)
            MainMenuUIState.ChangeState(backToState);
    }

    public void TrasnferToShowAdsChest()
    {
        ScreenFade.FadeOut(0.5f);
        StartCoroutine(TrasnferToShowAdsChestRoute());
    }

    IEnumerator TrasnferToShowAdsChestRoute()
    {
        //Open PremiumMenu
        MainMenuUIState.ChangeState(MainMenuUiState.UserInterfaceState.PremiumMenu);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        //Get premium menu
        MainMenuUiPremiumMenuBehaviour premiumMenu = FindObjectOfType<MainMenuUiPremiumMenuBehaviour>();

        //Get tab panels
        TabPanel premiumTabs = premiumMenu.GetComponent<TabPanel>();

        //Open chest tab
        premiumTabs.OpenTab(3);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        AdsChestBehaviour adsChest = FindObjectOfType<AdsChestBehaviour>();
        adsChest.OnButtonPlayEvent();
    }


    public void TrasnferToBuyChest(ChestTemplate template, MainMenuUiState.UserInterfaceState backToState = MainMenuUiState.UserInterfaceState.PremiumMenu)
    {
        ScreenFade.FadeOut(0.5f);
        StartCoroutine(TrasnferToBuyChestRoute(template, backToState));

    }

    IEnumerator TrasnferToBuyChestRoute(ChestTemplate template, MainMenuUiState.UserInterfaceState backToState)
    {
        //Open PremiumMenu
        MainMenuUIState.ChangeState(MainMenuUiState.UserInterfaceState.PremiumMenu);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        //Get premium menu
        MainMenuUiPremiumMenuBehaviour premiumMenu = FindObjectOfType<MainMenuUiPremiumMenuBehaviour>();

        //Get tab panels
        TabPanel premiumTabs = premiumMenu.GetComponent<TabPanel>();

        //Open chest tab
        premiumTabs.OpenTab(3);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        // With no template the player just lands on the chest tab and nothing is bought.
        if (template == null)
            yield break;
        
        //Open chest
        ChestShopElementUI chestElement = null;
        List<ChestShopElementUI> _allChests = FindObjectsOfType<ChestShopElementUI>().ToList();
        foreach (ChestShopElementUI chestShopElementUi in _allChests)
        {
            ChestTemplate chestTemplate = chestShopElementUi.GetChestTemplate();
            // The casts to object force a reference comparison, so only the very same template
            // instance matches, not an equal copy.
            if ((object)chestTemplate == (object)template)
            {
                chestElement = chestShopElementUi;
                break;
            }
        }
        
        if (chestElement != null)
        {
            chestElement.BuyChest(chestElement);
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            Debug.LogError("Cant find chest element");
        }
    }

    public void TrasnferToBuyGold(int price, ShopCurrency currency = ShopCurrency.Hard)
    {
        ScreenFade.FadeOut(0.5f);
        StartCoroutine(TrasnferToBuyGoldRoute(price, currency));
    }

    IEnumerator TrasnferToBuyGoldRoute(int price, ShopCurrency currency = ShopCurrency.Hard)
    {
        //Open PremiumMenu
        MainMenuUIState.ChangeState(MainMenuUiState.UserInterfaceState.PremiumMenu);

        //Wait for open
        yield return new WaitForSeconds(0.1f);

        //Get premium menu
        MainMenuUiPremiumMenuBehaviour premiumMenu = FindObjectOfType<MainMenuUiPremiumMenuBehaviour>();

        //Get tab panels
        TabPanel premiumTabs = premiumMenu.GetComponent<TabPanel>();

        //Open money tab
        premiumTabs.OpenTab(currency == ShopCurrency.Hard ? 0 : 1);

        //Wait for open
        yield return new WaitForSeconds(0.1f);
        // A price of 0 only opens the tab, with no offer highlighted.
        if (price > 0)
        {
            // Balance in the requested currency; it stays 0 for an unlisted currency.
            int playerMoney = 0;
            switch (currency)
            {
                case ShopCurrency.Hard:
                    playerMoney = CoreModel.Profile.HardMoney;
                    break;
                case ShopCurrency.Soft:
                    playerMoney = CoreModel.Profile.SoftMoney;
                    break;
                case ShopCurrency.Pvp:
                    playerMoney = CoreModel.Profile.PvpMoney;
                    break;
                default:
                    break;
            }

            //Get all offers
            //Find gold offers
            InappElementUI[] allOffers = FindObjectsOfType<InappElementUI>();
            InappElementUI selectedElement = null;
            bool noOneSelected = true;
            // Offers are sorted by ascending value, so the loop picks the smallest active offer
            // that lifts the balance to the price. E.g. balance 30, price 100, offers 50, 100 and
            // 500: 30+50=80 falls short, 30+100=130 is enough, so the 100 offer is picked.
            var offers = allOffers.OrderBy(x => x.GetOffer().Value);
            foreach (var offer in offers)
            {
                if (!offer.gameObject.activeSelf)
                {
                    continue;
                }

                if (((playerMoney + offer.GetOffer().Value) >= price))
                {
                    selectedElement = offer;
                    noOneSelected = false;
                    break;
                }
            }

            if (noOneSelected)
            {
                // When no active offer is enough, the highest-value offer in the sorted list is
                // used.
                selectedElement = offers.Last();
            }
            if (selectedElement != null)
            {
                selectedElement.Hightlight();
            }
        }
    }
}
