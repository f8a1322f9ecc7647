/*
 * Shows one rent or buy offer in a row and keeps the offer so WeaponRent.OnBuy can read it back
 * through Offer. The currency icon and colour come from the view settings for the offer's
 * currency.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    public class WeaponRentElement : LegionBehaviour
    {
        public Image _moneyIcon;
        public Text _annotation;
        public Text _price;
        public Text _discountPrice;
        public GameObject _discountRedLine;
        public Image _background;
        public Text _nameText;
        public Color _defaultColor = Color.gray;
        private ShopOffer _offer;

        public void SetData(ShopOffer offer, bool isRent)
        {
            _offer = offer;
            var moneyData = ViewSettings.GetCurrencyView(offer.Currency);
            _moneyIcon.sprite = moneyData._icon;
            // With a discount, _price shows the undiscounted price in the plain colour under the
            // red line, and _discountPrice shows the actual price in the currency colour.
            // Otherwise only _price is visible, holding the actual price.
            if (_offer.Discount > 0)
            {
                _price.text = offer.PriceWithoutDiscount.ToString();
                _price.color = _defaultColor;
                _discountPrice.color = moneyData._color;
            }
            else
            {
                _price.text = offer.Price.ToString();
                _price.color = moneyData._color;
            }
            _discountRedLine.SetActive(_offer.Discount > 0);
            _discountPrice.gameObject.SetActive(_offer.Discount > 0);
            _discountPrice.text = offer.Price.ToString();
            // Dividing a Color divides every channel, alpha included, so the default gray (0.5,
            // 0.5, 0.5, 1) becomes (0.1, 0.1, 0.1, 0.2) for rent rows.
            _background.color = isRent ? _defaultColor / 5 : _defaultColor;
            _nameText.color = isRent ? Color.white : Color.black;
            if (isRent)
            {
                int rentMinutes = offer.RentMinutes;
                _annotation.text = I2.Loc.ScriptLocalization.Get("RentItemOn") + " " + Utilities.MinutsToShortTimeString(rentMinutes, false, "#ffba00");
            }
            else
            {
                _annotation.text = I2.Loc.ScriptLocalization.Get("BuyItemForever");
            }
        }

        public ShopOffer Offer
        {
            get { return _offer; }
        }
    }
}
