/*
 * Fills one shop button from an in-app offer. SetData picks which amount block to show, loads the
 * pack icon and the store price, and remembers the offer, so a later call with the same offer
 * returns at once. The shop panels call SetData every frame, and that early return is what keeps
 * the texts and the icon load from being redone; Reset clears the stored offer so the next SetData
 * redraws. Update refreshes the localized title from the stored offer each frame, and GetData and
 * GetOffer hand the offer back for the purchase click.
 */
namespace CaltaTix.Legion.UI
{
    using Dom;
    using Market;
    using UnityEngine;
    using UnityEngine.UI;

    public class InappElementUI : LegionBehaviour
    {
        public Text _text;
        private InappOffer _offer;
        public RectTransform _goldRoot;
        public RectTransform _softRoot;
        public RectTransform _hitGroup;
        public RectTransform _freeGroup;
        public RectTransform _saleGroup;
        public Text _goldValue;
        public Text _softValue;
        public Text _realPrice;
        public Text _freeValue;
        public Text _saleValue;
        public Text _saleOldValue;
        public Image _iconImage;

        /// <summary>
        /// Write-only; true shows the hit badge. The group is optional, so a prefab without it
        /// ignores the value.
        /// </summary>
        public bool Hit
        {
            set
            {
                if (this._hitGroup != null)
                {
                    this._hitGroup.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Zero or negative values hide the bonus group, but the text is still written. For 20 the
        /// text reads "+20%" in white, followed by the localized FREE word.
        /// </summary>
        public int FreeValue
        {
            set
            {
                int value2 = value;
                this._freeGroup.gameObject.SetActive(value2 > 0);
                this._freeValue.text = string.Concat(new object[] { "<color=white>+", value2, "%</color> ", I2.Loc.ScriptLocalization.Get("FREE", false) });
            }
        }

        public void SetData(InappOffer offer, InappType offerType)
        {
            // Offers are compared by reference. Passing the same offer object skips everything
            // below, so changed data needs a new object or a Reset call first.
            if (_offer == offer)
            {
                return;
            }
            _offer = offer;

            // A hard-currency offer for a player who has never paid shows the first-payment sale
            // block instead of the gold or soft block. The old amount is the offer value and the
            // new one is that value times the project's first-payment multiplier, so 100 with a
            // multiplier of 2 shows 200.
            if (!this.CoreModel.Profile.IsAnyPaymentsHave() &&
               (InappType.Hard == offerType))
            {
                _goldRoot.gameObject.SetActive(false);
                _softRoot.gameObject.SetActive(false);
                if (this._saleGroup != null)
                {
                    this._saleGroup.gameObject.SetActive(true);
                }

                _saleOldValue.text = "+ " + Utilities.ConvertToPriceString(offer.Value);
                _saleValue.text = "+ " + Utilities.ConvertToPriceString(offer.Value * this.CoreModel.GameConfig.Project.UserFirstPaymentMultiplayer);
            }
            else
            {
                _goldRoot.gameObject.SetActive(offerType == InappType.Hard);
                _softRoot.gameObject.SetActive(offerType == InappType.Soft);
                if (this._saleGroup != null)
                {
                    this._saleGroup.gameObject.SetActive(false);
                }

                if (InappType.Hard == offerType)
                {
                    _goldValue.text = "+ " + Utilities.ConvertToPriceString(offer.Value);
                }
                
                if (offerType == InappType.Soft)
                {
                    _softValue.text = "+ " + Utilities.ConvertToPriceString(offer.Value);
                }
            }

            // The icon sprite is loaded from Resources under Packs/, named by the offer id.
            _iconImage.sprite = Resources.Load<Sprite>("Packs/" + offer.InappId);

            var market = this.CoreModel.Billing;
            // Without cached store data for this id, the price label keeps its previous text and a
            // message box reports that the offer cache is out of date.
            if (market.HasMarketData(offer.InappId))
            {
                IBillingMarketItem itemMarketData = market.GetMarketData(offer);
                _realPrice.text = itemMarketData.GetPriceLabel();
            }
            else
            {
                this.ShowNoOfferDataWarning();
            }
        }

        public void Reset()
        {
            _offer = null;
        }

        private void ShowNoOfferDataWarning()
        {
            MainMenuUiMessageBox mainMenuUiMessageBox = FindObjectOfType<MainMenuUiMessageBox>();
            mainMenuUiMessageBox.ShowMessageBoxWithCallbacks(I2.Loc.ScriptLocalization.Get("InappError"), I2.Loc.ScriptLocalization.Get("InappCacheOutdatedDescription"), MainMenuUiMessageBoxType.Message); 
        }
        
        private void Update()
        {
            if (_offer != null)
            {
                _text.text = I2.Loc.ScriptLocalization.Get(_offer.InappId);
            }
        }

        public InappOffer GetData()
        {
            return _offer;
        }

        public void Hightlight()
        {
            GetComponent<Animator>().SetBool("Highlight", true);
        }

        public void StopHighlight()
        {
            GetComponent<Animator>().SetBool("Highlight", false);
        }

        public InappOffer GetOffer()
        {
            return this._offer;
        }
    }
}
