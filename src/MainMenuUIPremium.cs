/*
 * Builds one clickable button per premium shop offer by cloning a template, and runs a buy
 * confirmation through the message box and the shop behaviour. The list is rebuilt whenever the
 * object is enabled and whenever CoreModel raises DataUpdated. Every frame it also switches
 * between the active and inactive premium panels and writes the time left on premium. It fills the
 * bonus percentage texts from the premium remote reward.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


    public class MainMenuUIPremium : LegionBehaviour
    {
        private MainMenuUiState _uiStateBehaviour;
        private MainMenuUiMessageBox _messageBox;
        private MainMenuUiShopBehaviour _shopBehaviour;

        /// <summary>
        /// Holds the offer chosen in OnGetPremiumClick until the user confirms in the message box
        /// and OnClickBuy sends it.
        /// </summary>
        private ShopOffer _offer;
        /// <summary>
        /// Tracks the cloned buttons so ClearPremList can detach their listeners and destroy them
        /// before a rebuild.
        /// </summary>
        private readonly List<Button> _premList = new List<Button>();

        public Button TemplatePremium;

        public Text Days;
        public Text GoldPrice;
        public Text MoneyPrice;
        public Text DescriptionText;
        public Text DescriptionText2;

        public GameObject ActivatedPanel;
        public GameObject NoActivatedPanel;
        public Text ExpiryTime;

        void Awake()
        {
            _uiStateBehaviour = FindObjectOfType<MainMenuUiState>();
            _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
            // GetComponent, not a scene search, so the shop behaviour must sit on this same
            // GameObject.
            _shopBehaviour = GetComponent<MainMenuUiShopBehaviour>();
        }

        void Start()
        {
            // Unsubscribed in OnDestroy, so a destroyed panel no longer receives DataUpdated.
            CoreModel.DataUpdated += OnDataUpdated;
        }

        void OnEnable()
        {
            UpdatePremList();
        }

        private void OnDataUpdated()
        {
            UpdatePremList();
        }

        void UpdatePremList()
        {
            // Clearing first stops rebuilds from OnEnable and DataUpdated from adding duplicate
            // buttons.
            ClearPremList();

            var offers1 = CoreModel.Shop.Premium.ToList();
            // Sorted by ascending price, so the loop index i and the icon "Premium/offer_<i>"
            // follow price order.
            offers1 = offers1.OrderBy(go => go.Value.Price).ToList();

            int i = 0;
            foreach (var o in offers1)
            {
                // Days, GoldPrice and MoneyPrice are shared texts rewritten on every pass, so
                // after the loop they show the last, highest-priced offer.
                Days.text = "<color=white>" + o.Value.ReferentItemId + "</color> " + Utilities.GetDeclension(o.Value.ReferentItemId, I2.Loc.ScriptLocalization.Get("day1"), I2.Loc.ScriptLocalization.Get("day2"), I2.Loc.ScriptLocalization.Get("day3"));
                GoldPrice.text = o.Value.Price.ConvertToPriceString();
                MoneyPrice.text = o.Value.Price.ConvertToPriceString();

                // Only the text matching the offer currency stays visible: Hard shows the gold
                // price, Soft shows the money price.
                GoldPrice.gameObject.SetActive(o.Value.Currency == ShopCurrency.Hard);
                MoneyPrice.gameObject.SetActive(o.Value.Currency == ShopCurrency.Soft);

                var go = Instantiate(TemplatePremium);
                go.gameObject.SetActive(true);
                // Passing false to SetParent keeps the clone's local layout values instead of
                // world position.
                go.transform.SetParent(TemplatePremium.transform.parent, false);
                go.transform.localScale = Vector3.one;

                // Each clone needs a child named "Icon"; without it the rebuild throws and later
                // offers get no button.
                var icon = go.transform.FindChild("Icon");
                if (icon != null)
                {
                    icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Premium/offer_" + i);
                }
                else
                {
                    throw new System.NullReferenceException("no splash screen");
                }

                // A fresh local per pass means each listener's closure holds its own offer, not
                // one shared loop variable.
                var offerShop = o.Value;
                go.onClick.AddListener(() => OnGetPremiumClick(offerShop));
                _premList.Add(go);

                i += 1;
            }
        }

        void ClearPremList()
        {
            foreach (var b in _premList)
            {
                b.onClick.RemoveAllListeners();
                Destroy(b.gameObject);
            }
            _premList.Clear();
        }

        void OnGetPremiumClick(ShopOffer offer)
        {
            _offer = offer;

            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("PremiumAccountBuying") ,
                                                        I2.Loc.ScriptLocalization.Get("DoYouWantPremiumAccount")+" "+offer.ReferentItemId + " " + Utilities.GetDeclension(offer.ReferentItemId, I2.Loc.ScriptLocalization.Get("day1"), I2.Loc.ScriptLocalization.Get("day2"), I2.Loc.ScriptLocalization.Get("day3")) + " " + I2.Loc.ScriptLocalization.Get("For") + " <color=orange>" + offer.Price + "</color> "+I2.Loc.ScriptLocalization.Get("GoldDeclension")+"?",
                                                        MainMenuUiMessageBoxType.MessageChoose, OnClickBuy);
        }

        private void OnClickBuy()
        {
            // Uses the offer stored by the last click, so confirming buys whichever offer opened
            // the dialog.
            _shopBehaviour.BuyItemRequest(_offer, OnBuySuccess);
        }

        private void OnBuySuccess(ShopOffer offer)
        {
            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("BuyProcessSucces"), I2.Loc.ScriptLocalization.Get("BuyProcessSuccesPremiumMessage") + " <color=orange>" + offer.ReferentItemId + "</color> " + Utilities.GetDeclension(offer.ReferentItemId, I2.Loc.ScriptLocalization.Get("day1"), I2.Loc.ScriptLocalization.Get("day2"), I2.Loc.ScriptLocalization.Get("day3")), MainMenuUiMessageBoxType.Message);
        }

        void Update()
        {
            UpdatePremStatus();
        }

        void UpdatePremStatus()
        {
            ActivatedPanel.SetActive(CoreModel.Profile.HavePremium());
            NoActivatedPanel.SetActive(!CoreModel.Profile.HavePremium());

            // The TimeSpan runs from server UTC now to the premium end. Its Days, Hours, Minutes
            // and Seconds are shown separately, e.g. 1 day 3 h 5 min 9 s. After expiry they come
            // out negative.
            var dt = CoreModel.Profile.PremiumDate.UnixTimeStampToDateTime() - ServerUtcTime.Now;

	            ExpiryTime.text =I2.Loc.ScriptLocalization.Get("Expired") + " <size=25><color=orange>" + dt.Days                            + "</color></size> "   + Utilities.GetDeclension(dt.Days, I2.Loc.ScriptLocalization.Get("day1"), I2.Loc.ScriptLocalization.Get("day2"), I2.Loc.ScriptLocalization.Get("day3")) +
                                 " <size=25><color=orange>" + dt.Hours                           + "</color></size> " + Utilities.GetDeclension(dt.Hours, I2.Loc.ScriptLocalization.Get("hour1"), I2.Loc.ScriptLocalization.Get("hour2"), I2.Loc.ScriptLocalization.Get("hour3")) +
                                 " <size=25><color=orange>" + dt.Minutes                         + "</color></size> " + Utilities.GetDeclension(dt.Minutes, I2.Loc.ScriptLocalization.Get("minuts1"), I2.Loc.ScriptLocalization.Get("minuts2"), I2.Loc.ScriptLocalization.Get("minuts3")) +
                                 " <size=25><color=orange>" + dt.Seconds + "</color></size> " + Utilities.GetDeclension(dt.Seconds, I2.Loc.ScriptLocalization.Get("seconds1"), I2.Loc.ScriptLocalization.Get("seconds2"), I2.Loc.ScriptLocalization.Get("seconds3"));
				
            // The reward texts are filled only when a Premium-type remote reward exists; otherwise
            // they keep their old values.
            if (CoreModel.RemoteRewards.Count <= 0) return;
            var premiumReward = CoreModel.RemoteRewards.FirstOrDefault(reward1 => reward1.Type == RewardType.Premium);
            if (premiumReward == null) return;

            if (DescriptionText != null)
            {
                DescriptionText.text = "<color=orange>+"+ premiumReward.Experience + "%</color>";
            }
            if (DescriptionText2 != null)
            {
                DescriptionText2.text = "<color=orange>+" + premiumReward.SoftMoney + "%</color>";
            }
        }

        private void OnDestroy()
        {
            CoreModel.DataUpdated -= OnDataUpdated;
        }
    }
