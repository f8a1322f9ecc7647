/*
 * Shows the hard-currency store. Each frame, Update takes the hard offers from billing, resizes
 * the button list to match and hands each button its offer in ascending value order. A click goes
 * through HandleElementClicked to billing's Buy. Billing then drives the loading box through
 * events wired in OnEnable: the start of verification shows it, an error hides it and shows the
 * reason, and a reward from an in-app source hides it. A data update clears every button's stored
 * offer so the next frame redraws them. The same Update also draws the ad-free rental timer and
 * the first-payment bonus timer.
 */
namespace CaltaTix.Legion.UI
{
    using Dom;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class InappShopUI : LegionBehaviour
    {
        public Toggle _freeGoldTab;
        public GameObject _templateOptionButton;
        public GameObject _buttonsContainer;
        public RectTransform _defaultOfferContainer;
        public RectTransform _firsPaymentOfferContainer;
        private Transform _buttonContainerTransform;
        private MainMenuUiLoadingBoxBehaviour _loadingBox;
        private MainMenuUiMessageBox _messageBox;
        private AdsMediationDelayTimer _delayTimer;
        public Text _timeText;
        public Text _fakeTimerText;
        public Text _bonusText;
        public RectTransform AdvertTransform;
        public RectTransform TimerTransform;

        /// <summary>
        /// Throws when the template or the container is unassigned, since Update and the list
        /// helper need both. The other panels are looked up once by type; only the delay timer and
        /// the day timer are null-checked where they are used.
        /// </summary>
        private void Awake()
        {
            if (this._templateOptionButton == null)
            {
                throw new ArgumentNullException("template button");
            }

            if (this._buttonsContainer == null)
            {
                throw new ArgumentNullException("button container");
            }

            this._buttonContainerTransform = this._buttonsContainer.transform;
            _delayTimer = FindObjectOfType<AdsMediationDelayTimer>();
            _loadingBox = FindObjectOfType<MainMenuUiLoadingBoxBehaviour>();
            _messageBox = FindObjectOfType<MainMenuUiMessageBox>();
            _dayTimer = FindObjectOfType<MainMenuUiDayTimer>();
        }

        private void OnEnable()
        {
            this.CoreModel.Quark.RecieveUserReward += this.OnUserReward;
            this.CoreModel.Billing.OnInappError += this.HandleInappError;
            this.CoreModel.Billing.OnBeginMarketPurchaseVerification += this.HandleBeginTransactionVerification;
            this.CoreModel.DataUpdated += this.OnDataUpdated;
        }

        /// <summary>
        /// Removes exactly the handlers added in OnEnable and hides the loading box so it does not
        /// stay up after the shop closes.
        /// </summary>
        private void OnDisable()
        {
            this.CoreModel.Quark.RecieveUserReward -= this.OnUserReward;
            this.CoreModel.Billing.OnInappError -= this.HandleInappError;
            this.CoreModel.Billing.OnBeginMarketPurchaseVerification -= this.HandleBeginTransactionVerification;
            this.CoreModel.DataUpdated -= this.OnDataUpdated;
            _loadingBox.StateLoading(false);
        }

        private void HandleBeginTransactionVerification()
        {
            this._loadingBox.StateLoading("Transaction is being processed.");
        }

        private void HandleInappError(string reason)
        {
            this._loadingBox.StateLoading(false);
            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Error"), I2.Loc.ScriptLocalization.Get("payment_failed") + ": " + reason, MainMenuUiMessageBoxType.Message);
        }

        /// <summary>
        /// Only rewards from in-app purchases end the loading state; rewards from other sources
        /// leave it showing.
        /// </summary>
        private void OnUserReward(UserReward reward)
        {
            if (reward.Source == RewardSource.Inapp)
            {
                this._loadingBox.StateLoading(false);
            }
        }

        /// <summary>
        /// Clearing the stored offers stops SetData from short-circuiting, so the next Update
        /// rewrites every button with fresh data.
        /// </summary>
        private void OnDataUpdated()
        {
            this.ResetData();
        }

        void Update()
        {
            // The default offer container is always hidden, and the first-payment container shows
            // only until the player has paid once.
            bool isAnyPaymentsHave = this.CoreModel.Profile.IsAnyPaymentsHave();
            this._defaultOfferContainer.gameObject.SetActive(false);

            this._firsPaymentOfferContainer.gameObject.SetActive(!isAnyPaymentsHave);

            List<InappOffer> currentOffers = this.CoreModel.Billing.Offers;
            List<InappOffer> hardOffers = new List<InappOffer>();
            for (int i = 0; i < currentOffers.Count; i++)
            {
                InappOffer offer = currentOffers[i];
                if (offer.Type == InappType.Hard)
                {
                    hardOffers.Add(offer);
                }
            }

            // The child count must equal the hard offer count before UpdateData runs, because
            // UpdateData indexes the sorted offers by child index.
            GameObjectUtils.SetListElementCount(hardOffers.Count, this._buttonContainerTransform, this._templateOptionButton);
            this.UpdateData(hardOffers);

            this.UpdateTimer();
            this.UpdateOfferTimer();
        }

        private MainMenuUiDayTimer _dayTimer;

        void UpdateOfferTimer()
        {
            if(_dayTimer == null)
            {
                return;
            }

            // The day timer's value is read as seconds, so 3725 becomes a span of 1 h 2 min 5 s
            // before formatting. The bonus text is the multiplier times 100, so a multiplier of 2
            // shows "200%".
            TimeSpan timeTimestamp = new TimeSpan(0, 0, 0, _dayTimer.GetTimer());
            _fakeTimerText.text = Utilities.TimeStampToTimeString(timeTimestamp);
            _bonusText.text = (this.CoreModel.GameConfig.Project.UserFirstPaymentMultiplayer*100).ToString() + "%";
        }

        void UpdateTimer()
        {
            TimeSpan timeTimestamp;
            timeTimestamp = new TimeSpan();
            // The timer part shows only while the ad-free expiry lies in the future; otherwise the
            // advert part shows instead.
            timeTimestamp = this.CoreModel.Profile.AdvertisingDateExpiredDate - ServerUtcTime.Now;
            bool isReklamePart = (this.CoreModel.Profile.AdvertisingDateExpiredDate > ServerUtcTime.Now);

            string timerText = string.Empty;
            // Picks the widest format that has a positive part. 1 h 5 min 3 s gives "1:05:03", 5
            // min 3 s gives "05:03" and 3 s gives "03". A past expiry makes every component
            // negative and falls through to the localized expired text.
            if (timeTimestamp.TotalHours > 0 && timeTimestamp.Hours > 0)
            {
                timerText = string.Format("{0:###}:{1:00}:{2:00}", timeTimestamp.Hours, timeTimestamp.Minutes, timeTimestamp.Seconds);
            }
            else if(timeTimestamp.Minutes > 0)
            {
                timerText = string.Format("{0:00}:{1:00}", timeTimestamp.Minutes, timeTimestamp.Seconds);
            }
            else if(timeTimestamp.Seconds > 0)
            {
                timerText = string.Format("{0:00}", timeTimestamp.Seconds);
            }
            else
            {
                timerText = I2.Loc.ScriptLocalization.Get("RentExpired");
            }

            AdvertTransform.gameObject.SetActive(!isReklamePart);
            TimerTransform.gameObject.SetActive(isReklamePart);

            if (isReklamePart)
            {
                _timeText.text = timerText;
            }
        }

        private void UpdateData(List<InappOffer> offers)
        {
            // Sorted ascending by value, so index 0 is the smallest pack and the third button,
            // index 2, gets the hit badge.
            List<InappOffer> currentOffers = offers.OrderBy(offer => offer.Value).ToList();

            int elementsCount = this._buttonContainerTransform.childCount;
            for (int i = 0; i < elementsCount; i++)
            {
                GameObject elementButtonObj = this._buttonContainerTransform.GetChild(i).gameObject;
                InappElementUI buttonInapp = elementButtonObj.GetComponent<InappElementUI>();
                buttonInapp.SetData(currentOffers[i], InappType.Hard);
                buttonInapp.Hit = (i == 2);

                // The two highest-value buttons are hidden until the player's first payment.
                // offers.Count equals the sorted list's count, so these are the last two sorted
                // entries.
                bool isHitOffer = (i == offers.Count - 1 || i == offers.Count - 2);
                if (!this.CoreModel.Profile.IsAnyPaymentsHave() && isHitOffer)
                {
                    elementButtonObj.gameObject.SetActive(false);
                }
            }
        }

        private void ResetData()
        {   
            int elementsCount = this._buttonContainerTransform.childCount;
            for (int _childId = 0; _childId < elementsCount; _childId++)
            {
                GameObject buttonProtagInfoObject = this._buttonContainerTransform.GetChild(_childId).gameObject;
                InappElementUI buttonInapp = buttonProtagInfoObject.GetComponent<InappElementUI>();
                buttonInapp.Reset();
            }
        }

        /// <summary>
        /// Buy only starts the purchase; its progress and result come back through the billing and
        /// reward events subscribed in OnEnable.
        /// </summary>
        public void HandleElementClicked(InappElementUI element)
        {
            InappOffer offer = element.GetData();
            this.CoreModel.Billing.Buy(offer);
            element.StopHighlight();
        }

        public void GetFreeGold()
        {
            _freeGoldTab.isOn = true;
        }

        /// <summary>
        /// Does nothing when no gold-from-ads panel is in the scene. Otherwise it starts the ad
        /// delay timer, if one exists, before asking the panel for gold.
        /// </summary>
        public void TryGetFreeGold()
        {
            MainMenuUIGetGoldFromAdsPanel sameplayUi = FindObjectOfType<MainMenuUIGetGoldFromAdsPanel>();
            if (sameplayUi != null)
            {
                if (_delayTimer != null)
                {
                    _delayTimer.StartTimer();
                }

                sameplayUi.GetGold();
            }
        }
    }
}
