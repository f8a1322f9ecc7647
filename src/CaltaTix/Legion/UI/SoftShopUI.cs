/*
 * Shows the soft-currency store with the same flow as the hard shop. Each frame, Update filters
 * the soft offers from billing, resizes the button list and gives each button its offer in
 * ascending value order. A click calls billing's Buy, and the loading box follows billing and
 * reward events subscribed in OnEnable and removed in OnDisable. While the ad delay timer's
 * remaining count is above zero, it is written to the timer text.
 */
namespace CaltaTix.Legion.UI
{
    using System;
    using System.Linq;
    using Dom;
    using UnityEngine;
    using UnityEngine.UI;
    using Text = UnityEngine.UI.Text;

    public class SoftShopUI : LegionBehaviour
    {
        public Toggle _freeGoldTab;
        public GameObject _templateOptionButton;
        public GameObject _buttonsContainer;
        private Transform _buttonContainerTransform;

        private MainMenuUiLoadingBoxBehaviour _loadingBox;
        private MainMenuUiMessageBox _messageBox;
        private AdsMediationDelayTimer _delayTimer;
        public Text _timeText;
        public RectTransform AdvertTransform;
        public RectTransform TimerTransform;

        /// <summary>
        /// Throws when the template or the container is unassigned, since the per-frame list
        /// rebuild needs both.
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
        }

        private void OnEnable()
        {
            this.CoreModel.Quark.RecieveUserReward += this.OnInappSuccess;
            this.CoreModel.Billing.OnInappError += this.HandleInappError;
            this.CoreModel.Billing.OnBeginMarketPurchaseVerification += this.HandleBeginTransactionVerification;
        }

        /// <summary>
        /// Unsubscribes the same handlers added in OnEnable and hides the loading box so it cannot
        /// outlive the panel.
        /// </summary>
        private void OnDisable()
        {
            this.CoreModel.Quark.RecieveUserReward -= this.OnInappSuccess;
            this.CoreModel.Billing.OnInappError -= this.HandleInappError;
            this.CoreModel.Billing.OnBeginMarketPurchaseVerification -= this.HandleBeginTransactionVerification;
            _loadingBox.StateLoading(false);
        }

        private void HandleBeginTransactionVerification()
        {
            this._loadingBox.StateLoading("Transaction is being processed.");
        }

        private void HandleInappError(string reason)
        {
            this._loadingBox.StateLoading(false);
            _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Error"), I2.Loc.ScriptLocalization.Get("payment_failed")+": "+reason, MainMenuUiMessageBoxType.Message);
        }

        /// <summary>
        /// Only in-app rewards end the loading state; other reward sources leave it showing.
        /// </summary>
        private void OnInappSuccess(UserReward reward)
        {
            if (reward.Source == RewardSource.Inapp)
            {
                this._loadingBox.StateLoading(false);
            }
        }

        void Update()
        {
            var currentOffers = this.CoreModel.Billing.Offers;
            var softOffers = new System.Collections.Generic.List<InappOffer>();
            foreach (var offer in currentOffers)
            {
                if (offer.Type == InappType.Soft)
                {
                    softOffers.Add(offer);
                }
            }

            // Matching the child count to the soft offer count keeps UpdateData's index into the
            // sorted list in range.
            GameObjectUtils.SetListElementCount(softOffers.Count, this._buttonContainerTransform,
                this._templateOptionButton);
            this.UpdateData(softOffers);

            this.UpdateTimer();
        }

        void UpdateTimer()
        {
            // The delay timer is used here without a null check, so the scene must contain one. At
            // zero or below, the text keeps its last value.
            int delayTimer = _delayTimer.GetCurrentTime();

            bool isReklamePart = (delayTimer > 0);
            if (isReklamePart)
            {
                _timeText.text = delayTimer.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void UpdateData(System.Collections.Generic.List<InappOffer> offers)
        {
            // Sorted ascending by value. Every button gets the soft layout, and the third one,
            // index 2, gets the hit badge.
            System.Collections.Generic.List<InappOffer> currentOffers = offers.OrderBy(offer => offer.Value).ToList();

            int elementsCount = this._buttonContainerTransform.childCount;
            for (int i = 0; i < elementsCount; i++)
            {
                GameObject elementButtonObj = this._buttonContainerTransform.GetChild(i).gameObject;
                InappElementUI buttonInapp = elementButtonObj.GetComponent<InappElementUI>();
                buttonInapp.SetData(currentOffers[i], InappType.Soft);
                buttonInapp.Hit = (i == 2);
            }
        }

        /// <summary>
        /// Buy only starts the purchase; verification, error and reward events then update the
        /// loading box.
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
        /// Does nothing without a gold-from-ads panel in the scene. Otherwise it starts the delay
        /// timer, when present, before requesting the gold.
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
