using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Buys and restores the scenario DLCs through the store. Ownership is only what the store reports;
	/// results arrive a frame later, as they would from a store. PurchaseProcessFinished is raised for a
	/// purchase or restore the store completes.
	/// </summary>
	public class IAPManager : MonoBehaviour
	{
		public event Action<string> PurchaseProcessFinished;
		public event Action<Product, PurchaseFailureReason> PurchaseProcessFailed;

		private List<string> _skus = new List<string>();

		public void Initialize(IEnumerable<string> skus)
		{
			_skus = (skus != null) ? new List<string>(skus) : new List<string>();
			StoreStandIn.Initialize(_skus);
		}

		public bool HasPurchased(string sku)
		{
			return !string.IsNullOrEmpty(sku) && StoreStandIn.IsPaid(sku);
		}

		/// <summary>
		/// Empty when the store has no price for the product.
		/// </summary>
		public string GetPriceString(string sku)
		{
			Product product = StoreStandIn.GetProduct(sku);
			return (product != null) ? product.localizedPriceString : string.Empty;
		}

		public void PurchaseProduct(string sku)
		{
			StoreStandIn.Purchase(sku, product => StartCoroutine(CoroutineReportFinished(product.id)), (product, reason) =>
			{
				Debug.LogWarning("Purchase of " + sku + " failed: " + reason);
				StartCoroutine(CoroutineReportFailed(product, reason));
			});
		}

		public void RestorePurchases()
		{
			StoreStandIn.RestoreTransactions(reason =>
			{
				Debug.LogWarning("Restore purchases failed: " + reason);
				StartCoroutine(CoroutineReportFailed(null, reason));
			});
		}

		public bool CanRestorePurchases()
		{
			return StoreStandIn.IsInitialized;
		}

		private IEnumerator CoroutineReportFinished(string sku)
		{
			yield return null;
			if (PurchaseProcessFinished != null)
				PurchaseProcessFinished(sku);
		}

		private IEnumerator CoroutineReportFailed(Product product, PurchaseFailureReason reason)
		{
			yield return null;
			if (PurchaseProcessFailed != null)
				PurchaseProcessFailed(product, reason);
		}
	}
}
