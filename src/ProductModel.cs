/*
 * Describes one product: its code, product line, and the monsters, items and investigators it
 * contributes. Each monster and item entry has a copy count that AvailableComponentsManager.Reset
 * adds up. Owned and Quantity are read from UserCollectionManager on each access rather than
 * stored here. Products compare by their localized name.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[System.Serializable]
public class MonsterComponentEntry
{
	public MonsterModel monster;
	public int count; 
}

[System.Serializable]
public class ItemComponentEntry
{
	public ItemModel item;
	public int count; 
}

public class ProductModel : ScriptableObject, System.IComparable
{
	/// <summary>
	/// StoreUrl appends ProductCode directly to this prefix.
	/// </summary>
	protected const string STORE_PATH = "http://store.example/productdetails.cfm?sku=";
	
	public LocalizationPacket _productName;
	public string ProductCode;
	[SerializeField]
	string[] _equivalentProductCodes;
	public bool CanToggle;
	public ProductLine Line;
	public List<MonsterComponentEntry>    Monsters;
	public List<ItemComponentEntry> Items;
	public List<InvestigatorModel>  Investigators;
	[SerializeField]
	LocalizationPacket[]    _scenarios;
	[SerializeField]
	int	_tileQuantity;
	
	public string ProductName
	{
		get
		{
			return Localization.Get(_productName.Key);
		}
	}
	
	public LocalizationPacket[] Scenarios
	{
		get{ return _scenarios; }
	}
	
	public int TileQuantity
	{
		get{ return _tileQuantity; }
	}

	public bool HasEquivalentProductCodes
	{
		// Returns true only if at least one entry is non-empty. An array holding only blank
		// strings counts as having none.
		get
		{
			if (_equivalentProductCodes == null || _equivalentProductCodes.Length == 0)
				return false;
			
			for (int i = 0; i < _equivalentProductCodes.Length; ++i)
			{
				if (!string.IsNullOrEmpty(_equivalentProductCodes[i]))
					return true;
			}
			
			return false;
		}
	}
	
	public IEnumerable<string> EquivalentProductCodes
	{
		get
		{
			// Returns the raw array, which may be null or contain empty entries. Check
			// HasEquivalentProductCodes before relying on it.
			return _equivalentProductCodes;
		}
	}

	public string StoreUrl
	{
		get{ return STORE_PATH + ProductCode; }
	}
	
	public bool Owned
	{
		get{ return UserCollectionManager.IsOwned(this, false); }
	}
	
	public int Quantity
	{
		get{ return UserCollectionManager.Quantity(this); }
	}
	
	public string ImagePath
	{
		get
		{
			string prefix = "Textures/CollectionManager/";
			// Figure products get a _main suffix, and both board game editions share one folder.
			// Any other line returns null.
			switch (this.Line)
			{
			case ProductLine.Figures:
				return prefix + "Product_Figures/" + this.ProductCode + "_main";
			case ProductLine.MansionsOfMadness1stEd:
			case ProductLine.MansionsOfMadness2ndEd:
				return prefix + "Product_BoardGame/" + this.ProductCode;
			}
			
			return null;
		}
	}
	
	#region IComparable
	/// <summary>
	/// A null argument sorts before every product. Products are compared by localized name, so the
	/// order follows the current language. Any non-product argument throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
			return 1;
		
		ProductModel otherProduct = obj as ProductModel;
		if (otherProduct != null)
			return this.ProductName.CompareTo(otherProduct.ProductName);
		
		throw new ArgumentException("Argument is not an ProductModel cannot compare.");
	}
	#endregion
}
