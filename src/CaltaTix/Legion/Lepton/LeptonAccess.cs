/*
 * Sends HTTPS requests to the game's API and billing servers through Unity's WWW class and
 * delivers each response to a callback. Initialize builds a Gateways set; if it has no current
 * gateway, RetrieveRegionalServers downloads the server list from a proxy address and fills it.
 * After that, Get and Post build URLs from the current gateway's address, while PostBilling uses
 * the billing domain. Every request registers the pinned certificate once, adds a Token header
 * when AuthorizationToken is set, and runs as a coroutine. Typed overloads wrap the caller's
 * callback in a parser that reads the server's status envelope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SimpleJSON;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Lepton
{
	public class LeptonAccess : MonoBehaviour
	{
		/// <summary>
		/// Set by CreateSslCertificate after the first registration, so later requests on this
		/// component skip adding the certificate again.
		/// </summary>
		bool _certificateInitialized;

		public string AuthorizationToken { get; set; }
		/// <summary>
		/// Empty until Gateways has a current gateway with an address, which is why Get and Post
		/// throw when it is empty.
		/// </summary>
		public string ApiAddress { get { return Gateways.Current.Address; } }
		public Gateways Gateways { get; private set; }

		#region Networking
		/// <summary>
		/// Wraps the typed callback in CreateSimpleRawCallback, then sends the wrapped string
		/// callback through the raw Get overload below.
		/// </summary>
		public void Get<T>(string url, Action<T> callback, Action<int, string> onError)
		{
			var workerMethod = CreateSimpleRawCallback(callback, onError);
			Get(url, workerMethod, onError);
		}

		public void Get(string url, Action<string> callback, Action<int, string> onError)
		{
			if (string.IsNullOrEmpty(ApiAddress))
				throw new InvalidOperationException("ApiAddress is empty. Call 'RetrieveRegionalServers' at first.");

			// Must run before the WWW is created so the pinned certificate is registered before
			// the HTTPS connection opens.
			CreateSslCertificate();
			var www = new WWW("https://" + ApiAddress + url, null, CreateHeaders());

			StartCoroutine(RequestCoroutine(www, callback, onError));
		}

		/// <summary>
		/// Uses bool as a throwaway result type, so a response with status 0 and no data still
		/// reaches the callback.
		/// </summary>
		public void Post(string url, Dictionary<string, string> parameters, Action callback, Action<int, string> onError)
		{
			// empty answer is also accepted
			var workerMethod = CreateSimpleRawCallback<bool>((val) => callback.Invoke(), onError);
			Post(url, parameters, workerMethod, onError);
		}

		public void Post<T>(string url, Dictionary<string, string> parameters, Action<T> callback, Action<int, string> onError)
		{
			var workerMethod = CreateSimpleRawCallback(callback,onError);
			Post(url, parameters, workerMethod, onError);
		}

		public void Post(string url, Dictionary<string, string> parameters, Action<string> callback, Action<int, string> onError)
		{
			if (string.IsNullOrEmpty(ApiAddress))
				throw new InvalidOperationException("ApiAddress is empty. Call 'RetrieveRegionalServers' at first.");

			PostInternal(ApiAddress + url, parameters, callback, onError);
		}

		/// <summary>
		/// Unlike Post, this overload builds its URL from the billing domain taken from the server
		/// list, not from the current gateway's address.
		/// </summary>
		public void PostBilling(string url, Dictionary<string, string> parameters, Action<string> callback, Action<int, string> onError)
		{
			var billingDomain = Gateways.BillingDomain;
			// BillingDomain stays null until SetAdressBook has parsed a server list.
			if(billingDomain == null)
				throw new InvalidOperationException("billing domain is unknown");

			PostInternal(billingDomain + url, parameters, callback, onError);
		}

		/// <summary>
		/// Posts data to 'fullUrl'
		/// </summary>
		/// <param name="fullUrl">Full URL.</param>
		/// <param name="parameters">Parameters.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="onError">On error.</param>
		private void PostInternal(string fullUrl, Dictionary<string, string> parameters, Action<string> callback, Action<int, string> onError)
		{
			if (fullUrl == null)
				throw new ArgumentNullException("url");
			if(parameters == null)
				throw new ArgumentNullException("parameters");
			if(callback == null)
				throw new ArgumentNullException("callback");
			if(onError == null)
				throw new ArgumentNullException("onError callback");

			CreateSslCertificate();
			var form = new WWWForm();
			// Adds "_method" set to "POST" as a form field next to the caller's parameters.
			form.AddField("_method", "POST");
			foreach (KeyValuePair<string, string> pair in parameters)
				form.AddField(pair.Key, pair.Value);

			// Passing a non-null body to WWW sends the request as a POST. Get passes null instead.
			var rawPostData = form.data;
			var www = new WWW("https://" + fullUrl, rawPostData, CreateHeaders());

			StartCoroutine(RequestCoroutine(www, callback, onError));
		}

		/// <summary>
		/// does internal request with error and logging handling
		/// </summary>
		/// <returns>IEnumerator.</returns>
		/// <param name="request">Request.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="onError">On error. (errorCode(optional, -1 in not set), message)</param>
		IEnumerator RequestCoroutine(WWW request, Action<string> callback, Action<int,string> onError)
		{
			if(request == null)
				throw new ArgumentNullException("request");

			// Suspends the coroutine until the WWW finishes, whether it succeeds or fails.
			yield return request;
			if(string.IsNullOrEmpty(request.error))
			{
				if(callback != null)
					callback.Invoke(request.text);
			}
			else
			{
				// Transport failures always report code -1001 with the URL and error text, unlike
				// the server's own status codes, which CreateSimpleRawCallback forwards.
				if(onError != null)
					onError.Invoke(-1001, request.url + " " + request.error);
			}
		}

		Dictionary<string,string> CreateHeaders()
		{
			// Returns null when there is no token, so requests made before authorization go out
			// without a Token header.
			Dictionary<string,string> headers = null;
			if(!string.IsNullOrEmpty(AuthorizationToken))
			{
				headers = new Dictionary<string, string>();
				// add server token
				headers["Token"] = AuthorizationToken;
			}
			return headers;
		}

		/// <summary>
		/// Creates error checking callback that parses response's string to BaseResponse and checks is there a error.
		/// </summary>
		/// <returns>The worker method.</returns>
		/// <param name="callback">Callback.</param>
		/// <param name="onError">On error.</param>
		Action<string> CreateSimpleRawCallback<T>(Action<T> callback, Action<int, string> onError)
		{
			// The returned parser reads the JSON envelope. For example, {"status":0,"data":{...}}
			// deserializes data into T; {"status":0} calls back with default(T);
			// {"status":5,"error":"x"} calls onError(5, "x"); JSON without a status field is
			// deserialized whole into T.
			return (stringData) => 
			{
				var json = JSONNode.Parse(stringData);
				bool containsSatus = json["status"] != null;
				if(containsSatus)
				{
					var status = json["status"].AsInt;
					if(status == 0)
					{
						var dataNode = json["data"];
						if(dataNode == null) // empty data
							callback(default(T));
						else 
						{
							// success
							var data = dataNode.Deserialize<T>();
							callback(data);
						}
					}
					else
					{
						// A non-zero status with no error field throws inside the coroutine, and
						// neither callback is called.
						var errorNode = json["error"];
						if(errorNode == null)
							throw new InvalidOperationException("no error data found in answer");
						
						var message = json["error"].Value;
						// server error
						onError(status, message);
					}
				}
				else
				{
					// simplified answer
					var data = json.Deserialize<T>();
					callback(data);
				}
			};
		}
		#endregion

		/// <summary>
		/// Creates the SSL certificate.
		/// </summary>
		void CreateSslCertificate()
		{
			// Runs once per component. Every request path calls it first, so the first request of
			// any kind registers the certificate.
			if (_certificateInitialized) return;
			
			ObscuredString certificate = 
			(ObscuredString)"-----BEGIN CERTIFICATE-----\r\nMIIFcTCCBFmgAwIBAgIRAOVqZCcERAshIEbfg0FwRDkwDQYJKoZIhvcNAQELBQAw\r\ngZAxCzAJBgNVBAYTAkdCMRswGQYDVQQIExJHcmVhdGVyIE1hbmNoZXN0ZXIxEDAO\r\nBgNVBAcTB1NhbGZvcmQxGjAYBgNVBAoTEUNPTU9ETyBDQSBMaW1pdGVkMTYwNAYD\r\nVQQDEy1DT01PRE8gUlNBIERvbWFpbiBWYWxpZGF0aW9uIFNlY3VyZSBTZXJ2ZXIg\r\nQ0EwHhcNMTYwMzI4MDAwMDAwWhcNMTcwMzI4MjM1OTU5WjBmMSEwHwYDVQQLExhE\r\nb21haW4gQ29udHJvbCBWYWxpZGF0ZWQxHjAcBgNVBAsTFUVzc2VudGlhbFNTTCBX\r\naWxkY2FyZDEhMB8GA1UEAwwYKi5tb2Rlcm5zdHJpa2VvbmxpbmUuY29tMIIBIjAN\r\nBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAvfJFaqQXgv3TkA2qCeRR+jvyGZlO\r\n8Awwzj8pLB+JjVFBvkgpd1sZdSNtCfwJe5OYnzEXvPTRgRHSeLZ60xSR5b2atXlr\r\nNdj3tHyNQ8GxD8QRXPzpb92lUsNKkeX7O/8vZ/NUq+k1O1si0Vf1ay2GdV4ja7/N\r\nQrSRCsQfAnTn+MVAku+G4AunApLjb9cJRctemBkFCgWIQrym+HB4yHKrH+q37FoP\r\nv+z/oSavYMVSobt9KQT5lgJ+6/rm5dq68TPJZWcEzy3eFRvlgc0AqsdahGsJAgf7\r\nQwrx3a0wcvOInMps5cwVpUDMCsZD8P8CxY8Uocj7Fd9nHVGhR6CksUS/wQIDAQAB\r\no4IB7TCCAekwHwYDVR0jBBgwFoAUkK9qOpRaC9iQ6hJWc99DtDoo2ucwHQYDVR0O\r\nBBYEFCc/EKEhpFXzsMaRCkJfA6BRkeUzMA4GA1UdDwEB/wQEAwIFoDAMBgNVHRMB\r\nAf8EAjAAMB0GA1UdJQQWMBQGCCsGAQUFBwMBBggrBgEFBQcDAjBPBgNVHSAESDBG\r\nMDoGCysGAQQBsjEBAgIHMCswKQYIKwYBBQUHAgEWHWh0dHBzOi8vc2VjdXJlLmNv\r\nbW9kby5jb20vQ1BTMAgGBmeBDAECATBUBgNVHR8ETTBLMEmgR6BFhkNodHRwOi8v\r\nY3JsLmNvbW9kb2NhLmNvbS9DT01PRE9SU0FEb21haW5WYWxpZGF0aW9uU2VjdXJl\r\nU2VydmVyQ0EuY3JsMIGFBggrBgEFBQcBAQR5MHcwTwYIKwYBBQUHMAKGQ2h0dHA6\r\nLy9jcnQuY29tb2RvY2EuY29tL0NPTU9ET1JTQURvbWFpblZhbGlkYXRpb25TZWN1\r\ncmVTZXJ2ZXJDQS5jcnQwJAYIKwYBBQUHMAGGGGh0dHA6Ly9vY3NwLmNvbW9kb2Nh\r\nLmNvbTA7BgNVHREENDAyghgqLm1vZGVybnN0cmlrZW9ubGluZS5jb22CFm1vZGVy\r\nbnN0cmlrZW9ubGluZS5jb20wDQYJKoZIhvcNAQELBQADggEBABUV7ayxMpBZB4eH\r\nPyD7H7LVEgyvrqyTBVSpUgx1h1XtOFW7zV6P8lVUgoPvar9yrqCXIzppsh+bztTT\r\nmzq82gx/DJe1A6IXpTUz7MK67bdVuMNPIwpVv40sDI1iq/dpubPfmfSgzjlRRWjP\r\nivcIeKiC776/Mmgda0DeCXy3d1dQi3soApABseEmrncb6/SbI5XoiUYA8odLj590\r\nzqf7IZojzo72LadOkTFks5KyxckZxI36qF2QIGbkxrEKju+mFTGIiFlHAe9gq6/h\r\niu6pCbl/hjuEXpp3VED+mDsZuLWlYeqUvKLAOfkkXlAaX045jXw36oAl3nP+9PoZ\r\nR2O7QXQ=\r\n-----END CERTIFICATE-----";
			// Hands the PEM text to the helper, which holds it for later HTTPS checks. The
			// ObscuredString is converted back to a string here.
			AndroidHttpsHelper.AddCertificate(certificate);
			_certificateInitialized = true;
		}

		#region API Calls

		/// <summary>
		/// Initialize lepton, retrieve regional servers, cache them.
		/// </summary>
		/// <param name="leptonInitialized">Lepton initialized callback.</param>
		/// <param name="onError">Network problems.</param>
		/// <param name="proxyAddress">Proxy address. (use ProxyGate)</param>
		public void Initialize(Action leptonInitialized, Action<int, string> onError, string proxyAddress)
		{
			// A new Gateways reads the saved gateway code from PlayerPrefs, but it starts with
			// Current equal to Gateway.Empty until a server list is parsed.
			Gateways = new Gateways();
			if (Gateways.IsGatewayInitialized)
				leptonInitialized();
			else
				RetrieveRegionalServers(leptonInitialized, onError, proxyAddress);
		}

		public void RetrieveRegionalServers(Action leptonInitialized, Action<int, string> onError, string proxyAddress)
		{
			if(leptonInitialized == null)
				throw new ArgumentNullException("leptonInitialized");
			if(onError == null)
				throw new ArgumentNullException("onError");
			if(proxyAddress == null)
				throw new ArgumentNullException("proxyAddress");

			CreateSslCertificate();
			var www = new WWW(proxyAddress);
			Action<string> callback = (serversJson) => 
			{
				// SetAdressBook selects the cached gateway if it is still listed, or else the
				// recommended one. It throws if the list is empty or malformed, in which case
				// leptonInitialized is not called.
				Gateways.SetAdressBook(serversJson);
				leptonInitialized();
			};

			StartCoroutine(RequestCoroutine(www, callback, onError));
		}
		#endregion
	}
}
