/*
 * Gives one static entry point for every analytics event and fans each call out to all registered
 * partners. The partner list is built lazily: the first read of AnalyticsParthers finds it empty,
 * adds the Unity Analytics partner and then the GameAnalytics partner, and initializes each in
 * that order. Every public Log method captures its arguments in a lambda and hands it to
 * CallEvent, which runs it for each partner inside one try block, so a failing partner is logged
 * instead of throwing to the caller.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Analytics;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.Analytics;

namespace CaltaTix.Legion
{
	public static class LegionAnalytics
	{
		private const bool DEBUG_ANALYTICS = true;

		/// <summary>
		/// Starts empty; a count of zero is what tells the property that partners have not been
		/// added yet.
		/// </summary>
		private static List<IAnalyticsParther> _analyticsParthers = new List<IAnalyticsParther>();

		public static List<IAnalyticsParther> AnalyticsParthers
		{
			get
			{
				// The check runs on every read, and CallEvent reads the property twice per loop
				// step, but after the first fill the list holds two partners, so Initialization is
				// not repeated.
				if (_analyticsParthers.Count == 0)
				{
					Initialization();
				}

				return _analyticsParthers;
			}
		}

		private static void Initialization()
		{
			// Partners are added in this order, so Unity Analytics receives each event before
			// GameAnalytics does.
			_analyticsParthers.Add(new UnityAnalyticsParther());
			_analyticsParthers.Add(new GameAnalyticsPartner());

			for (int i = 0; i < _analyticsParthers.Count; i++)
			{
				// Each partner sets itself up before any event reaches it, since this runs inside
				// the first property read.
				_analyticsParthers[i].Initialization();
			}

			DebugAnalytics("<color=orange>Analytics initialziation</color>");
		}


		public static void LogBeginSession()
		{
			CallEvent(partner =>
			{
				partner.LogBeginSession();
			});
		}

		private static void CallEvent(Action<IAnalyticsParther> call)
		{
			try
			{
				// The try wraps the whole loop, so if one partner throws, the partners after it
				// skip that event while earlier ones have already received it.
				for (int i = 0; i < AnalyticsParthers.Count; i++)
				{
					call(AnalyticsParthers[i]);
				}
			}
			catch (Exception e)
			{
				// Logs the exception and its stack trace to the Unity console and returns
				// normally, so an analytics failure does not reach game code.
				Debug.LogError("Analytic event failed: " + e + ": " + e.StackTrace);
			}
		}

		public static void LogEndSession(int sessionSeconds)
		{
			CallEvent(partner =>
			{
				partner.LogEndSession(sessionSeconds);
			});
		}

		public static void LogError(string errorName, string errorDescription)
		{
			CallEvent(partner =>
			{
				partner.LogError(errorName, errorDescription);
			});
		}

		public static void LogAdvertisement(string adSource, string adType)
		{
			CallEvent(partner =>
			{
				partner.LogAdvertisement(adSource, adType);
			});
		}

		public static void LogMoneyReward(string source, string type, int amount)
		{
			CallEvent(partner =>
			{
				partner.LogMoneyReward(source, type, amount);
			});
		}

		public static void LogPurchaseAttempt(ShopOffer offer, Model model)
		{
			CallEvent(partner =>
			{
				partner.LogPurchaseAttempt(offer, model);
			});
		}

		public static void LogPurchaseSuccess(ShopOffer offer, Model model)
		{
			CallEvent(partner => 
			{
				partner.LogPurchaseSuccess(offer, model);
			});
		}

		public static void LogPassTutorial()
		{
			CallEvent(partner =>
			{
				partner.LogPassTutorial();
			});
		}

		public static void LogBeginGame(QuarkRoomType gameType)
		{
			CallEvent(partner =>
			{
				partner.LogBeginGame(gameType);
			});
		}

		public static void LogFinishGame(QuarkRoomType gameType, bool win)
		{
			CallEvent(partner =>
			{
				partner.LogFinishGame(gameType, win);
			});
		}

		public static void LogQuitGame(QuarkRoomType gameType)
		{
			CallEvent(partner =>
			{
				partner.LogQuitGame(gameType);
			});
		}

		public static void LogPause()
		{
			CallEvent(partner =>
			{
				partner.LogPause();
			});
		}

		public static void LogKill(int weaponId, Model model)
		{
			CallEvent(partner =>
			{
				partner.LogKill(weaponId, model);
			});
		}

		public static void LogDeath(int weaponId, Model model)
		{
			CallEvent(partner =>
			{
				partner.LogDeath(weaponId, model);
			});
		}

		public static void LogGetLevel(int newLevel)
		{
			CallEvent(partner =>
			{
				partner.LogGetLevel(newLevel);
			});
		}

		public static void LogEquipItem(string itemName)
		{
			CallEvent(partner =>
			{
				partner.LogEquipItem(itemName);
			});
		}


		public static void LogChooseWeaponInBattle(WeaponProfile profile, Model model)
		{
			CallEvent(partner =>
			{
				partner.LogChooseWeaponInBattle(profile, model);
			});
		}

		public static void LogInstallGadget(GadgetTemplate gadget, WeaponProfile profile, Model model)
		{
			CallEvent(partner =>
			{
				partner.LogInstallGadget(gadget, profile, model);
			});
		}

		public static void LogViewInappShop()
		{
			CallEvent(partner =>
			{
				partner.LogViewInappShop();
			});
		}

		public static void LogViewPremiumShop()
		{
			CallEvent(partner =>
			{
				partner.LogViewPremiumShop();
			});
		}

		public static void LogViewShop()
		{
			CallEvent(partner =>
			{
				partner.LogViewShop();
			});
		}

		public static void LogViewWeapon()
		{
			CallEvent(partner =>
			{
				partner.LogViewWeapon();
			});
		}

		public static void LogViewGadget()
		{
			CallEvent(partner =>
			{
				partner.LogViewGadget();
			});
		}

		public static void LogViewProfile()
		{
			CallEvent(partner =>
			{
				partner.LogViewProfile();
			});
		}

		public static void LogViewAchievements()
		{
			CallEvent(partner =>
			{
				partner.LogViewAchievements();
			});
		}

		public static void LogViewSettings()
		{
			CallEvent(partner =>
			{
				partner.LogViewSettings();
			});
		}

		public static void LogViewGametypes()
		{
			CallEvent(partner =>
			{
				partner.LogViewGametypes();
			});
		}

		public static void LogViewOffer(string offerId)
		{
			CallEvent(partner =>
			{
				partner.LogViewOffer(offerId);
			});
		}

		public static void LogInGame()
		{
			CallEvent(partner =>
			{
				partner.LogInGame();
			});
		}

		public static void LogLoadingPassed()
		{
			CallEvent(partner =>
			{
				partner.LogLoadingPassed();
			});
		}

		public static void Transaction(string productId, decimal price, string currency, string receipt, string signature)
		{
			CallEvent(partner =>
			{
				partner.Transaction(productId, price, currency, receipt, signature);
			});
		}

		/// <summary>
		/// Forwards to each partner's SetLogin; the Unity partner sets its user id there, while the
		/// GameAnalytics one does nothing.
		/// </summary>
		public static void Login(string userId)
		{
			CallEvent(partner =>
			{
				partner.SetLogin(userId);
			});
		}

		public static void LogChestFarmed(ChestTemplate template)
		{
			CallEvent(partner =>
			{
				partner.LogChestFarmed(template);
			});
		}

		private static void DebugAnalytics(string messgae)
		{
		}
	}
}
