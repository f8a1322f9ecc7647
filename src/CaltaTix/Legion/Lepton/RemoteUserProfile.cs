/*
 * Starts sessions and links accounts through LeptonAccess.Post. Authorize, AuthorizeGoogle and
 * AuthorizeFacebook each post a service id to a session endpoint. They share CreateAuthCallback,
 * which pulls the auth and crypto keys out of the raw response. LinkAccount and OpenAdvertiseChest
 * pass their callbacks to Post directly.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace CaltaTix.Legion.Lepton
{
	public class RemoteUserProfile
	{
		private LeptonAccess _lepton;

		public RemoteUserProfile(LeptonAccess lepton)
		{
			_lepton = lepton;
		}

		public void Authorize(string authenticationServiceName, string userId, Action<string, string> callback, Action<int, string> onError)
		{
			var workerMethod = CreateAuthCallback(callback, onError);
			_lepton.Post("/api/session", new Dictionary<string, string>
			             {
				{"service", authenticationServiceName},
				{"service_id", userId}
			}, workerMethod, onError);
		}

		/// <summary>
		/// Does not check a status field. It only requires auth_key and crypto_key, and reports
		/// -1000 when either is missing.
		/// </summary>
		private Action<string> CreateAuthCallback(Action<string, string> callback, Action<int, string> onError)
		{
			return (rawData) => 
			{
				var json = JSONNode.Parse(rawData);
				var authKey = json["auth_key"];
				var cryptoKey = json["crypto_key"];
				if(authKey == null)
				{
					onError(-1000, "No field 'token' found in answer.");
					return;
				}
				if(cryptoKey == null)
				{
					onError(-1000, "No crypto_key 'token' found in answer.");
					return;
				}

				// The crypto key comes first and the auth key second, the reverse of the order in
				// which they are read.
				callback(cryptoKey.Value, authKey.Value);
			};
		}

		public void AuthorizeGoogle(string token, string userId, Action<string, string> callback, Action<int, string> onError)
		{
			var workerMethod = CreateAuthCallback(callback, onError);
			_lepton.Post("/api/session/google", new Dictionary<string, string>
			{
				{"code", token},
				{"service_id", userId}
			}, workerMethod, onError);
		}

		public void AuthorizeFacebook(string token, string userId, Action<string, string> callback, Action<int, string> onError)
		{
			var workerMethod = CreateAuthCallback(callback, onError);
			_lepton.Post("/api/session/facebook", new Dictionary<string, string>
			{
				{"code", token},
				{"service_id", userId}
			}, workerMethod, onError);
		}

		/// <summary>
		/// relink is sent as "1" when true and as an empty string when false. The typed Post turns
		/// a status 0 reply into the plain callback.
		/// </summary>
		public void LinkAccount(string authKey, string accessToken, string serviceName, bool relink, Action callback, Action<int, string> onError)
		{
			_lepton.Post("/api/session/account_linking", new Dictionary<string,string>
			{
				{"auth_token", authKey},
				{"code", accessToken},
				{"new_service", serviceName},
				{"relink", relink ? "1" : string.Empty}
			}, callback, onError);
		}

		public void OpenAdvertiseChest(string authKey, Action<string> callback, Action<int, string> onError)
		{
			_lepton.Post("/api/advertising/chest", new Dictionary<string, string>
			{
				{"auth_key", authKey}
			}, callback, onError);
		}
	}
}
