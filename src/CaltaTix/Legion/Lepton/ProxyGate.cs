namespace CaltaTix.Legion.Lepton
{
	/// <summary>
	/// Proxy Gate describes proxy redirector that holds json url that holds all available gateways
	/// </summary>
	public static class ProxyGate
	{
		/// <summary>
		/// Development address of proxy server
		/// </summary>
		public static string DEVELOPMENT = "https://proxy.dev.game.example";

		/// <summary>
		/// Beta address of proxy server
		/// </summary>
		public static string BETA = "https://proxy.test.game.example";

		/// <summary>
		/// Production address of proxy server
		/// </summary>
		public static string PRODUCTION = "https://proxy.game.example";
	}
}
