/*
 * Sends shop requests through LeptonAccess: it fetches shop contents and in-app offers, buys
 * offers with a POST, and verifies payments. Google payments go to the billing domain through
 * PostBilling. These raw string callbacks parse the status themselves, and so does the
 * advertisement call.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Market;
using SimpleJSON;

namespace CaltaTix.Legion.Lepton
{
	public class RemoteShop
	{
		private LeptonAccess _lepton;

		public RemoteShop(LeptonAccess lepton)
		{
			_lepton = lepton;
		}

		public void UpdateShop(Action<Shop> callback, Action<int, string> onError)
		{
			_lepton.Get("/api/shop", callback, onError);
		}

		public void Buy(int offerId, Action<PlayerProfile> callback, Action<int, string> onError)
		{
			// The offer id is sent as a form field. The server's data is deserialized into the
			// updated PlayerProfile.
			_lepton.Post("/api/shop", new Dictionary<string, string>{
				{"id", offerId.ToString()}
			}, callback, onError);
		}

		public void UpdateInapps(Action<List<InappOffer>> callback, Action<int, string> onError)
		{
			_lepton.Get("/api/payment", callback, onError);
		}

		public void PayApple(Action onSuccess, Action<int, string> onError, int userId, string reciept, string signature, string payload, IBillingMarketItem item)
		{
			// Reports error -1000 at once and sends no request.
			onError(-1000, "Not supported");
		}

		public void PayGoogle(Action onSuccess, Action<int, string> onError, int userId, string reciept, string signature, string payload, IBillingMarketItem item)
		{
			if(onSuccess == null) 
				throw new ArgumentNullException("on success callback");
			if(onError == null) 
				throw new ArgumentNullException("error callback");
			if(userId < 1) 
				throw new InvalidOperationException("Wrong userId " + userId);
			if(reciept == null) 
				throw new ArgumentNullException("reciept");
			if(signature == null) 
				throw new ArgumentNullException("signature");
			if(payload == null) 
				throw new ArgumentNullException("payload");

			// item is not checked for null before this line. The price is sent in micros as a
			// string, so 0.99 in the store currency becomes "990000".
			var priceMicroValue = item.PriceMicros;
			var parameters = new Dictionary<string,string>{
				{"user_id", userId.ToString()},
				{"receipt", reciept},
				{"signature", signature},
				{"price_amount_micros", priceMicroValue.ToString()},
				{"currency_code", item.CurrencyCode}
			};
			// A status of 0 calls onSuccess. Any other status passes that status and the text of
			// data to onError.
			Action<string> callback = (response) => 
			{
				if (response == null)
					throw new ArgumentNullException("response text");

				var res = JSONNode.Parse(response);
				var status = res["status"].AsInt;
				if(status == 0)
					onSuccess();
				else 
					onError(status, res["data"].Value);
			};

			_lepton.PostBilling("/payment/google", parameters, callback, onError);
		}

		public void PayForAdvertisement(Action<bool> onSuccess, Action<int, string> onError, string authKey)
		{
			if(String.IsNullOrEmpty(authKey))
				throw new InvalidOperationException("Empty auth key " + authKey);
			
			var parameters = new Dictionary<string,string>{
				{"auth_key", authKey}
			};
			Action<string> callback = (response) => 
			{
				if (response == null)
					throw new ArgumentNullException("response text");

				var res = JSONNode.Parse(response);
				var status = res["status"].AsInt;
				if(status != 0) 
					onError(status, res["data"].Value);
				else {
					// Reads data.maximum_views as a bool and passes it to onSuccess, so true means
					// the view limit was reached.
					bool viewsLimitReached = res["data"]["maximum_views"].AsBool;
					onSuccess(viewsLimitReached);
				}
			};

			_lepton.Post("/api/advertising", parameters, callback, onError);
		}
	}
}
