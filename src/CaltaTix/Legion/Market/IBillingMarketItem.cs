/*
 * A store product's price as PriceMicros long and decimal Price, plus currency code and market id.
 */
namespace CaltaTix.Legion.Market
{
	public interface IBillingMarketItem
	{
		long PriceMicros { get; }

		decimal Price { get; }

		string CurrencyCode { get; }

		string MarketId { get; }
	}
}
