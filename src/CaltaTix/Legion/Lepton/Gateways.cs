using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

namespace CaltaTix.Legion.Lepton
{
	/// <summary>
	/// Holds the server list from the proxy and picks the current gateway, keeping the chosen code
	/// in PlayerPrefs across launches.
	/// </summary>
	public class Gateways
	{
		private Dictionary<string, Gateway> _addressBook;
		private string _cachedGatewayCode = string.Empty;

		public Gateways()
		{
			Current = Gateway.Empty;
			Recommended = Gateway.Empty;
			
			Array = new Gateway[0];
			_addressBook = new Dictionary<string, Gateway>();
			// Only the cached code is read here, so Current stays Empty until SetAdressBook runs
			// with a fresh list.
			LoadCachedData();
		}

		/// <summary>
		/// Gets the current using gateway.
		/// </summary>
		/// <value>The current.</value>
		public Gateway Current { get; private set; }

		/// <summary>
		/// Gets the recommended gateway by server for login
		/// </summary>
		/// <value>The recommended.</value>
		public Gateway Recommended { get; private set; }

		/// <summary>
		/// Gets all known servers (in this no sorted or something just as it is received from server)
		/// </summary>
		/// <value>The array.</value>
		public Gateway[] Array { get; private set; }

		/// <summary>
		/// Gets the address of server that is used for billing purposes.
		/// </summary>
		/// <value>The billing domain.</value>
		public string BillingDomain { get; private set; }

		#region Saving and loading cached data

		private void LoadCachedData()
		{
			if (IsGatewayCached)
				_cachedGatewayCode = PlayerPrefs.GetString("regional_server_address");
			
			// dump previous version cache
			PlayerPrefs.DeleteKey("gateways_cache");
		}
		#endregion

		public void SetAdressBook(string jsonString)
		{
			ParseAddressBook(jsonString);
			// A cached code that is missing from the new list falls back to the recommended
			// gateway, which is then saved and drops the auth cache.
			if (IsCacheValid())
				Current = _addressBook[_cachedGatewayCode];
			else
			{
				// If no listed address matched "domain", Recommended keeps its earlier value,
				// which is Empty on a fresh instance.
				Current = Recommended;
				// dump current auth key and save recommended
				PrepareNewGateway(Current);
			}
		}

		/// <summary>
		/// Determines whether local gateway stored in cache is from servers list or it's doesn't exist anymore.
		/// </summary>
		/// <returns><c>true</c> if this instance is cache valid; otherwise, <c>false</c>.</returns>
		private bool IsCacheValid()
		{
			// Throws on an empty list, so a server answer with an empty "list" object fails
			// SetAdressBook.
			if (_addressBook.Count == 0)
				throw new InvalidOperationException("no data in adress book");

			if (!IsGatewayCached)
				return false;

			return _addressBook.ContainsKey(_cachedGatewayCode); 
		}

		/// <summary>
		/// Parses servers json data
		/// </summary>
		/// <returns>The address book.</returns>
		/// <param name="jsonString">Json string.</param>
		private void ParseAddressBook(string jsonString)
		{
			// Cleared first so a repeated call replaces the list instead of failing on duplicate
			// keys in Add.
			_addressBook.Clear();
			var json = JSONNode.Parse(jsonString);
			var recommendedAddress = (string)json["domain"];
			var serversNode = json["list"];
			if (recommendedAddress == null || serversNode == null)
				throw new InvalidOperationException("Gateway data is currupted");

			// The cast assumes "list" is a JSON object of code to address, for example
			// {"eu":"eu.host"}.
			foreach (KeyValuePair<string, JSONNode> pair in (JSONClass)serversNode)
			{
				var gatewayCode = pair.Key;
				var gatewayAddress = pair.Value.Value;
				var gateway = new Gateway(gatewayCode, gatewayAddress);
				if (recommendedAddress == gatewayAddress)
					Recommended = gateway;

				_addressBook.Add(gateway.Code, gateway);
			}

			Array = _addressBook.Values.ToArray();
			// May be null when the field is absent; PostBilling throws in that case.
			BillingDomain = (string)json["billing_address"];
		}

		/// <summary>
		/// Prepares new gateway to be used in next attempt
		/// </summary>
		/// <param name="gateway">Gateway.</param>
		public void PrepareNewGateway(Gateway gateway)
		{
			// The auth cache is dropped because a session key from one gateway is not kept for
			// another.
			AuthenticationCache.Drop();
			// store new user selected address for future launches
			PlayerPrefs.SetString("regional_server_address", gateway.Code);
		}

		/// <summary>
		/// Drop cached data related to this class
		/// </summary>
		public void DropCache()
		{
			PlayerPrefs.DeleteKey("regional_server_address");
			PlayerPrefs.DeleteKey("gateways_cache");
		}

		public bool IsGatewayInitialized
		{
			// True only after SetAdressBook has chosen a gateway with a non-empty code or address.
			get { return Current != Gateway.Empty; }
		}

		private bool IsGatewayCached { get { return PlayerPrefs.HasKey("regional_server_address"); } }

		public string GatewayCode { get { return Current.Code; } }
	}
}
