// Stand-in for the engine's in-app purchasing Product (UnityEngine.Purchasing): a store product and whether it is paid.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(string id)
		{
			this.id = id;
			localizedPriceString = string.Empty;
		}

		public string id { get; private set; }

		// True only once a test marked it paid (StoreStandIn.MarkPaid).
		public bool hasReceipt { get; internal set; }

		// The store never fetched prices, so this stays empty.
		public string localizedPriceString { get; private set; }
	}
}
