/*
 * Fills and runs the popup for a time-limited special offer. SetData finds the in-app purchase for
 * the offer code. If the store has no market data for it, SetData shows a warning box that closes
 * the popup on OK. Otherwise it fills the reward rows, the store price label, an estimated regular
 * price and a discount percentage, then logs an offer view. Update refreshes the countdown text
 * only when the whole-second count changes. OnClick hides the popup and starts the purchase.
 * Billing events are subscribed in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Market;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
	public class SpecialOfferUI : LegionBehaviour
	{
		[SerializeField]
		private Text _messageText;
		[SerializeField]
		private Text _acceptButtonText;
		[SerializeField]
		private Text _timerText;
		[SerializeField]
		private Text _previousPriceText;
		[SerializeField]
		private Text _discountPercentText;
		[SerializeField]
		private GameObject _offerListContainer;
		[SerializeField]
		private GameObject _offerElementTemplate;

		private SpecialOffer _offer;
		private InappOffer _inapp;
		private DateTime _expirationDate;
		/// <summary>
		/// Last displayed whole-second count, compared so the timer text is rebuilt at most once
		/// per second.
		/// </summary>
		private long _totalSecondsLeft;

		private void Awake()
		{
			CoreModel.Billing.OnInappError += OnInappError;
			CoreModel.Billing.OnBeginMarketPurchaseVerification += OnVerification;
		}

		private void OnDestroy()
		{
			CoreModel.Billing.OnInappError -= OnInappError;
			CoreModel.Billing.OnBeginMarketPurchaseVerification -= OnVerification;
		}

		private void OnInappError(string error)
		{
			Debug.Log("Inapp fail " + error);
		}

		public void OnVerification()
		{

		}

		public void SetData(SpecialOffer offer)
		{
			_offer = offer;
			_inapp = CoreModel.Billing.FindSpecialOffer(offer.SpecialOfferCode);

			if(!CoreModel.Billing.HasMarketData(_inapp.InappId))
			{
				ShowNoOfferDataWarning();
				return;
			}
				
			// fill data
			SetRewardList(offer.Rewards);
			_messageText.text = I2.Loc.ScriptLocalization.Get("YouWillGetWithOffer") + ":";
			_expirationDate = offer.ExpirationDate;

			IBillingMarketItem marketItem = CoreModel.Billing.GetMarketData(_inapp);
			_acceptButtonText.text = marketItem.GetPriceLabel();

			// calc old price

			decimal currentPrice = marketItem.Price;

			int previousPrice = CalculateOldPrice();
			// The regular price is shown as a whole number with ".00" and the store currency code
			// appended.
			_previousPriceText.text = I2.Loc.ScriptLocalization.Get("DefaultOfferPrice") + ": " + previousPrice + ".00 " + marketItem.CurrencyCode;

			// The discount is relative to the current price and truncated toward zero. For
			// example, a previous price of 10 and a current price of 4 give (10 - 4) / 4 * 100 =
			// 150. A zero current price makes the decimal division throw.
			int percent = (int) ((previousPrice - currentPrice) / currentPrice * 100);
			_discountPercentText.text = percent + "%";

			LegionAnalytics.LogViewOffer(_inapp.InappId);
		}

		private void ShowNoOfferDataWarning()
		{
			var warningBox = FindObjectOfType<MainMenuUiMessageBox>();
			warningBox.ShowMessageBoxWithCallbacks(
				I2.Loc.ScriptLocalization.Get("InappError"),
				I2.Loc.ScriptLocalization.Get("InappCacheOutdatedDescription"),
				MainMenuUiMessageBoxType.Message,
				OnWarningOk);
		}

		private void OnWarningOk()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Sums hard and soft currency values over the rewards. Currency rewards add their amount,
		/// other rewards add their shop offer price in that offer's currency, and a reward with no
		/// shop offer adds 1000 to both totals. Each total is divided by its rate from GetCourseOf,
		/// and the sum is truncated. For example, 500 hard at rate 50 plus 2000 soft at rate 400
		/// gives 10 + 5 = 15.
		/// </summary>
		private int CalculateOldPrice()
		{
			float hardCruse = CoreModel.Billing.GetCourseOf(InappType.Hard);
			float softCruse = CoreModel.Billing.GetCourseOf(InappType.Soft);
			int oldProductHardPrice = 0;
			int oldProductSoftPrice = 0;

			var rewards = _offer.Rewards;
			for (int i = 0; i < rewards.Count; i++)
			{
				UserReward reward = rewards[i];
				if (reward.RewardType == UserRewardType.Hard)
				{
					oldProductHardPrice += reward.Value;
				}
				else if (reward.RewardType == UserRewardType.Soft)
				{
					oldProductSoftPrice += reward.Value;
				}
				else
				{
					ShopOffer shopOffer = GetAssociatedShopOffer(reward);
					if (shopOffer != null)
					{
						if (shopOffer.Currency == ShopCurrency.Hard)
						{
							oldProductHardPrice += shopOffer.Price;
						}


						if (shopOffer.Currency == ShopCurrency.Soft)
						{
							oldProductSoftPrice += shopOffer.Price;
						}
					}
					else
					{
						oldProductHardPrice += 1000;
						oldProductSoftPrice += 1000;
					}
				}
			}
			return (int)(oldProductHardPrice / hardCruse + oldProductSoftPrice / softCruse);
		}

		/// <summary>
		/// Returns null for reward types not listed and when the lookup finds nothing. Premium and
		/// Expirience rewards are both looked up in shop.Premium by reward.Value.
		/// </summary>
		private ShopOffer GetAssociatedShopOffer(UserReward reward)
		{
			Shop shop = CoreModel.Shop;
			ShopOffer offer = null;
			if(reward.RewardType == UserRewardType.UserWeapon)
			{
				shop.TryGetWeaponOffer(reward.Value, out offer);
			}
			else if(reward.RewardType == UserRewardType.RentWeapon)
			{
				return CalculateRentOffer(reward.Value, reward.Count);
			}
			else if(reward.RewardType == UserRewardType.Armor)
			{
				offer = shop.GetArmorOffer(reward.Value);
			}
			else if(reward.RewardType == UserRewardType.CustomizeItem)
			{
				offer = shop.GetPersonalCustomizeOffer(reward.Value);
			}
			else if(reward.RewardType == UserRewardType.Grenade)
			{
				offer = shop.GetGrenaderOffer(reward.Value);
			}
			else if(reward.RewardType == UserRewardType.Item)
			{
				offer = shop.GetItemOffer(reward.Value);
			}
			else if(reward.RewardType == UserRewardType.Premium)
			{
				shop.Premium.TryGetValue(reward.Value, out offer);
			}
			else if(reward.RewardType == UserRewardType.Expirience)
			{
				shop.Premium.TryGetValue(reward.Value, out offer);
			}

			return offer;
		}

		/// <summary>
		/// Scales the first rent offer's price linearly with rent time. For example, 30 for 60
		/// minutes and a reward of 120 minutes give 120 * 30 / 60 = 60. The multiplication happens
		/// before the integer division. An empty offer list makes the indexer throw.
		/// </summary>
		private ShopOffer CalculateRentOffer(int itemId, int rentMinutes)
		{
			List<ShopOffer> rentOffers = CoreModel.Shop.GetRentOffersForWeapon(itemId);
			ShopOffer closestOffer = rentOffers[0];
			int newPrice = rentMinutes * closestOffer.Price / closestOffer.RentMinutes;
			return new ShopOffer(newPrice, closestOffer.Currency);
		}

		void Update()
		{
			// After expiry the span is negative, so the count keeps changing and the text shows
			// negative parts.
			TimeSpan leftTime = _expirationDate - ServerUtcTime.Now;
			long seconds = (long)leftTime.TotalSeconds;
			if (seconds != _totalSecondsLeft)
			{
				_totalSecondsLeft = seconds;
				_timerText.text = GetNewTimeString(leftTime);
			}
		}

		string GetNewTimeString(TimeSpan time)
		{
			// Hours excludes whole days, so 26 hours left displays as "2:00:00".
			return time.Hours + ":" + time.Minutes.ToString("d2") + ":" + time.Seconds.ToString("d2");
		}

		void SetRewardList(List<UserReward> rewards)
		{
			int n = rewards.Count;

			Transform rootTransform = _offerListContainer.transform;

			GameObjectUtils.SetListElementCount(n, rootTransform, _offerElementTemplate);

			// Rows are read by child index, one per reward in list order.
			for (int i = 0; i < n; i++)
			{
				Transform child = rootTransform.GetChild(i);
				child.GetComponent<SpecialOfferUIElement>().SetData(rewards[i], i);
			}
		}

		public void OnClick()
		{
			gameObject.SetActive(false);
			CoreModel.Billing.Buy(_inapp);
		}

		public void OnCloseClick()
		{
			gameObject.SetActive(false);
		}
	}
}
