using System;

namespace CaltaTix.Legion.Lepton
{
	/// <summary>
	/// Gateway structure
	/// </summary>
	public struct Gateway
	{
		/// <summary>
		/// Chaining to this() zeroes the struct first so the auto-properties can be assigned in a
		/// struct constructor.
		/// </summary>
		public Gateway(string code, string address) : this()
		{
			Code = code;
			Address = address;
		}

		/// <summary>
		/// Sentinel for "no gateway"; IsGatewayInitialized compares Current against it by code and
		/// address.
		/// </summary>
		public static Gateway Empty = new Gateway(string.Empty, string.Empty);

		/// <summary>
		/// Gets the gateway really short code name.
		/// </summary>
		/// <value>The code.</value>
		public string Code { get; private set; }

		/// <summary>
		/// Gets the physical address of gateway.
		/// </summary>
		/// <value>The address.</value>
		public string Address { get; private set; }

		/// <summary>
		/// Returns true if the object is a gateway with the same code and address.
		/// </summary>
		/// <param name="obj">Object.</param>
		public override bool Equals(object obj)
		{
			if (!(obj is Gateway))
				return false;

			// Equality is by value of both code and address; GetHashCode is not overridden, so
			// hashing does not follow this rule.
			return this == (Gateway)obj;
		}

		public static bool operator ==(Gateway one, Gateway two)
		{
			return one.Code == two.Code && one.Address == two.Address;
		}

		public static bool operator !=(Gateway one, Gateway two)
		{
			return one.Code != two.Code || one.Address != two.Address;
		}
	}
}
