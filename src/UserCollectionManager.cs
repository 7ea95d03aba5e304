using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The physical products the user says they own, with quantities, kept in the player prefs by product
/// code. Products that cannot be toggled (the base game the app needs) are always in the collection.
/// </summary>
public static class UserCollectionManager
{
	private const string kPrefCollection = "PREF_USER_COLLECTION";

	private static Dictionary<ProductModel, int> s_collection;
	private static MoMDatabase s_collectionDatabase;

	/// <summary>
	/// Owned products and their quantities; empty until the database is set.
	/// </summary>
	public static Dictionary<ProductModel, int> GetProductCollection()
	{
		if (s_collection == null || s_collectionDatabase != MoMDBManager.DB)
		{
			LoadUserCollection();
		}
		return s_collection;
	}

	/// <summary>
	/// With includeEquivalents, owning a product listed among its equivalent product codes also counts.
	/// </summary>
	public static bool IsOwned(ProductModel product, bool includeEquivalents)
	{
		if (product == null)
			return false;

		if (Quantity(product) > 0)
			return true;

		if (includeEquivalents && product.HasEquivalentProductCodes)
		{
			Dictionary<ProductModel, int> collection = GetProductCollection();
			foreach (string code in product.EquivalentProductCodes)
			{
				if (string.IsNullOrEmpty(code))
					continue;
				if (collection.Any(pair => pair.Value > 0 && pair.Key != null && pair.Key.ProductCode == code))
					return true;
			}
		}
		return false;
	}

	public static int Quantity(ProductModel product)
	{
		int quantity;
		if (product != null && GetProductCollection().TryGetValue(product, out quantity))
			return quantity;
		return 0;
	}

	/// <summary>
	/// No products (null or empty) are always owned; null entries are skipped.
	/// </summary>
	public static bool IsAllOwned(IEnumerable<ProductModel> products, bool includeEquivalents)
	{
		if (products == null)
			return true;

		foreach (ProductModel product in products)
		{
			if (product != null && !IsOwned(product, includeEquivalents))
				return false;
		}
		return true;
	}

	public static void SetProductQuantity(ProductModel product, int quantity)
	{
		if (product == null)
			return;

		if (quantity <= 0)
		{
			RemoveProduct(product);
			return;
		}
		GetProductCollection()[product] = quantity;
	}

	public static void RemoveProduct(ProductModel product)
	{
		if (product == null)
			return;

		GetProductCollection().Remove(product);
	}

	/// <summary>
	/// Rebuilds the collection from the player prefs against the database's products.
	/// </summary>
	public static void LoadUserCollection()
	{
		s_collection = new Dictionary<ProductModel, int>();
		s_collectionDatabase = MoMDBManager.DB;
		if (s_collectionDatabase == null || s_collectionDatabase.GetProducts() == null)
			return;

		Dictionary<string, int> saved = new Dictionary<string, int>();
		string stored = FENVIBEXPlayerPrefs.GetString(kPrefCollection, string.Empty);
		if (!string.IsNullOrEmpty(stored))
		{
			foreach (string entry in stored.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split(':');
				int quantity;
				if (parts.Length == 2 && int.TryParse(parts[1], out quantity))
					saved[parts[0]] = quantity;
			}
		}

		foreach (ProductModel product in s_collectionDatabase.GetProducts())
		{
			if (product == null)
				continue;

			int quantity;
			saved.TryGetValue(product.ProductCode ?? string.Empty, out quantity);
			if (!product.CanToggle && quantity <= 0)
				quantity = 1;
			if (quantity > 0)
				s_collection[product] = quantity;
		}
	}

	/// <summary>
	/// Writes the collection as "CODE:quantity,CODE:quantity".
	/// </summary>
	public static void SaveUserCollection()
	{
		StringBuilder builder = new StringBuilder();
		foreach (KeyValuePair<ProductModel, int> pair in GetProductCollection())
		{
			if (pair.Key == null || pair.Value <= 0 || string.IsNullOrEmpty(pair.Key.ProductCode))
				continue;
			if (builder.Length > 0)
				builder.Append(',');
			builder.Append(pair.Key.ProductCode).Append(':').Append(pair.Value);
		}
		FENVIBEXPlayerPrefs.SetString(kPrefCollection, builder.ToString());
	}
}
