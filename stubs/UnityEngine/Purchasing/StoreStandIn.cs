// Stand-in for the engine's in-app purchasing store (UnityEngine.Purchasing): every product unpaid unless a test marks it paid; only such a purchase completes, every restore fails.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	// No billing service is reachable here, so nothing is ever charged or restored; a purchase completes only for a product marked paid.
	// Only a test may mark a product paid, with MarkPaid.
	public static class StoreStandIn
	{
		private static readonly Dictionary<string, Product> s_products = new Dictionary<string, Product>();

		public static bool IsInitialized { get; private set; }

		public static void Initialize(IEnumerable<string> productIds)
		{
			if (productIds != null)
			{
				foreach (string productId in productIds)
					GetOrAdd(productId);
			}
			IsInitialized = true;
		}

		// Null for a product the store was not told about.
		public static Product GetProduct(string productId)
		{
			Product product;
			return (productId != null && s_products.TryGetValue(productId, out product)) ? product : null;
		}

		public static bool IsPaid(string productId)
		{
			Product product = GetProduct(productId);
			return product != null && product.hasReceipt;
		}

		// Completes only for a product a test marked paid; otherwise fails: the product is unknown, or the billing service cannot be reached.
		public static void Purchase(string productId, Action<Product> onCompleted, Action<Product, PurchaseFailureReason> onFailed)
		{
			Product product = GetProduct(productId);
			if (IsInitialized && product != null && product.hasReceipt)
			{
				if (onCompleted != null)
					onCompleted(product);
				return;
			}
			if (onFailed != null)
				onFailed(product, (IsInitialized && product != null) ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.ProductUnavailable);
		}

		// The restore fails: the billing service cannot be reached. A store never initialized takes no request, so no answer comes.
		public static void RestoreTransactions(Action<PurchaseFailureReason> onFailed)
		{
			if (IsInitialized && onFailed != null)
				onFailed(PurchaseFailureReason.PurchasingUnavailable);
		}

		// FOR TESTS ONLY: records the product as paid, as if the store had a receipt for it.
		internal static void MarkPaid(string productId)
		{
			GetOrAdd(productId).hasReceipt = true;
		}

		// FOR TESTS ONLY: forgets every product and receipt.
		internal static void Reset()
		{
			s_products.Clear();
			IsInitialized = false;
		}

		private static Product GetOrAdd(string productId)
		{
			Product product;
			if (!s_products.TryGetValue(productId, out product))
			{
				product = new Product(productId);
				s_products.Add(productId, product);
			}
			return product;
		}
	}
}
