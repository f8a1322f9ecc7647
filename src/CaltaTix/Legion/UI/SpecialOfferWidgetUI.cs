/*
 * Runs a menu widget that is visible while a special offer exists, shows a countdown to its expiry
 * and opens the offer popup when clicked. It reactivates itself when Quark reports a granted
 * offer. It hides once the matching in-app purchase succeeds or the model's offer becomes empty.
 */
using System;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
	public class SpecialOfferWidgetUI : LegionBehaviour
	{
		public Image _icon;
		public Text _header;
		public Text _info;
		public SpecialOfferUI _specialOfferWindow;

		private SpecialOffer _specialOffer;
		private InappOffer _inappOffer;
		private DateTime _expirationDate;

		private void Awake()
		{
			bool hasOffer = !CoreModel.SpecialOffer.IsEmpty;
			// Awake keeps running after this deactivation, so the subscriptions below still let a
			// later grant reactivate the widget.
			gameObject.SetActive(hasOffer);

			if (hasOffer)
			{
				SetData(CoreModel.SpecialOffer);
			}

			CoreModel.Quark.SpecialOfferGranted += OnEvent;
			CoreModel.Billing.OnInappSuccess += OnInappSuccess;
		}

		private void OnInappSuccess(string inappId)
		{
			// Only the purchase matching this widget's offer hides it.
			if(isActiveAndEnabled && _inappOffer.InappId == inappId)
			{
				gameObject.SetActive(false);
			}
		}

		public void SetData(SpecialOffer offer)
		{
			_specialOffer = offer;
			_inappOffer = CoreModel.Billing.FindSpecialOffer(offer.SpecialOfferCode);
			_expirationDate = _specialOffer.ExpirationDate;
		}

		void Update()
		{
			if (CoreModel.SpecialOffer.IsEmpty)
			{
				gameObject.SetActive(false);
			}

			TimeSpan leftTime = _expirationDate - ServerUtcTime.Now;
			// Hours excludes whole days, as in the popup's timer.
			_info.text = leftTime.Hours + ":" + leftTime.Minutes.ToString("d2") + ":" + leftTime.Seconds.ToString("d2");
		}

		void OnDestroy()
		{
			CoreModel.Quark.SpecialOfferGranted -= OnEvent;
			CoreModel.Billing.OnInappSuccess -= OnInappSuccess;
		}

		void OnEvent(SpecialOffer offer)
		{
			gameObject.SetActive(true);
			SetData(offer);
		}

		public void OnClick()
		{
			_specialOfferWindow.gameObject.SetActive(true);
			_specialOfferWindow.SetData(_specialOffer);
		}
	}
}
