/*
 * Fills a purchase panel for one item with its name, description and icon. It then adds one row
 * per rent offer, sorted by price, plus a final row for a permanent buy offer when one with a
 * non-zero price exists. Each row is a WeaponRentElement. OnBuy takes the clicked row's offer,
 * fires the inspector event, sends the purchase through the shop behaviour with the weapon shop's
 * success callback, asks the weapon shop to select the item, and hides the panel.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    public class WeaponRent : LegionBehaviour
    {
        public Text _itemName;
        public Text _itemType;
        public Image _iconImage;

        public Transform _offerListContainer;
        public GameObject _listElementTemplate;

        public UnityEngine.Events.UnityEvent _onBuy;
        ShopOffer _buyOffer;
        List<ShopOffer> _rentOffers;
        ShopOffer _selectedOffer;

        public ShopOffer SelectedOffer
        {
            get { return _selectedOffer; }
        }

        MainMenuUiWeaponShopBehaviour _weaponShopBehaviour;
        MainMenuUiShopBehaviour _shopBehaviour;
        IItem _rentItem;

        void Awake()
        {
            _weaponShopBehaviour = FindObjectOfType<MainMenuUiWeaponShopBehaviour>();
            _shopBehaviour = FindObjectOfType<MainMenuUiShopBehaviour>();
        }

        public void SetData(IItem item)
        {
            _rentItem = item;
            _itemName.text = _rentItem.GetDisplayName();
            _itemType.text = _rentItem.GetDisplayDescription();
            _iconImage.sprite = _rentItem.GetShopIcon();

            Shop shop = CoreModel.Shop;
            shop.TryGetWeaponOffer(_rentItem.GetId(), out _buyOffer);
            _rentOffers = shop.GetRentOffersForWeapon(_rentItem.GetId());

            // Row count, e.g. three rent offers plus a priced buy offer give four rows: indices 0
            // to 2 for rent and 3 for the buy offer.
            int offerCount = _rentOffers.Count;
            if (IsBuyOfferAvailable())
            {
                offerCount++;
            }

            // With no offers it empties the list and returns, so no rows from a previous item
            // remain.
            if (offerCount == 0)
            {
                GameObjectUtils.SetListElementCount(0, _offerListContainer, _listElementTemplate);
                return;
            }
            GameObjectUtils.SetListElementCount(offerCount, _offerListContainer, _listElementTemplate);
            // Sorting by subtracting prices puts them in ascending order, so prices 50, 20 and 35
            // fill the rows as 20, 35, 50.
            _rentOffers.Sort((offer1, offer2) => offer1.Price - offer2.Price);
            for (int i = 0; i < _rentOffers.Count; i++)
            {
                ShopOffer element = _rentOffers[i];
                WeaponRentElement uiElement = _offerListContainer.GetChild(i).GetComponent<WeaponRentElement>();
                uiElement.SetData(element, true);
            }
            if (IsBuyOfferAvailable())
            {
                _offerListContainer.GetChild(offerCount - 1).GetComponent<WeaponRentElement>().SetData(_buyOffer, false);
            }
        }

        bool IsBuyOfferAvailable()
        {
            // A missing buy offer and one priced at 0 are both treated as unavailable, so neither
            // adds a row.
            return _buyOffer != null && _buyOffer.Price != 0;
        }

        public void OnClose()
        {
            gameObject.SetActive(false);
        }

        public void OnBuy(WeaponRentElement element)
        {
            _selectedOffer = element.Offer;
            _onBuy.Invoke();
            _shopBehaviour.BuyItemRequest(_selectedOffer, _weaponShopBehaviour.OnBuyItemSucces);
            _weaponShopBehaviour.SetRequairedSelection(_rentItem);
            gameObject.SetActive(false);
        }

    }
}
