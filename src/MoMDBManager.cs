/*
 * Holds one process-wide database reference and a tally of how many copies of each monster and
 * item are currently free. Initialize stores the database and creates an empty
 * AvailableComponentsManager. The tally fills only when Reset is called, which sums monster and
 * item counts across the products UserCollectionManager reports as owned. Callers then take copies
 * with Use or UseAll and return them one at a time with Release. They query what remains through
 * GetAvailableCount, Contains, the GetAvailable methods and GetMonster.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MoMDBManager
{
	const string kDatabasePath = "Database/Database";
	/// <summary>
	/// Null until Initialize receives a non-null database, and IsInitialized reads only this field.
	/// A call with null leaves it null, so a later call can still set it and will create a fresh
	/// collection manager.
	/// </summary>
	static MoMDatabase _db = null;
	static AvailableComponentsManager _collectionManager = null;

	public static bool IsInitialized
	{
		get{ return _db != null; }
	}
	
	public static void Initialize(MoMDatabase db)
	{
		// Makes Initialize one-shot: once a database is stored, later calls keep both the existing
		// database and the existing collection manager.
		if( _db != null )
		{
			return;
		}
		
		_db = db;
		// Starts empty, so every count reads 0 until Reset is called on it.
		_collectionManager = new AvailableComponentsManager();
	}
	
	public static MoMDatabase DB
	{
		get{ return _db; }
	}
	
	public static AvailableComponentsManager CollectionManager
	{
		get{ return _collectionManager; }
	}
}

public class AvailableComponentsManager
{
	/// <summary>
	/// Maps each monster or item model to its free copies. Only Reset adds keys, so Use, UseAll and
	/// Release never create entries for models no owned product listed.
	/// </summary>
	private Dictionary<FeatureModel, int> _featureCounts = new Dictionary<FeatureModel, int>();
	
	public AvailableComponentsManager()
	{
		
	}

	/// <summary>
	/// Returns 0 both for models no owned product contributes and for models whose copies are all
	/// used.
	/// </summary>
	public int GetAvailableCount(FeatureModel model)
	{
		if (_featureCounts != null && _featureCounts.ContainsKey(model))
			return _featureCounts[model];
		
		return 0;
	}
	
	/// <summary>
	/// Clearing first makes repeated calls rebuild the tally rather than add to it. Products with
	/// quantity 0 or less are skipped. Each remaining product adds its entry counts once, whatever
	/// its quantity: two owned products that each list a monster with count 2 give that monster 4.
	/// </summary>
	public void Reset()
	{
		if (_featureCounts != null)
			_featureCounts.Clear();
		
		Dictionary<ProductModel, int> ownedProducts = UserCollectionManager.GetProductCollection();
		if (ownedProducts == null)
		{
			DebugBehaviour.LogError("Product Collection is null");
			// With no collection the tally stays cleared, so every query afterwards reports
			// nothing available.
			return;
		}
		
		foreach (ProductModel product in ownedProducts.Keys)
		{
			if (ownedProducts[product] > 0)
			{
				foreach (MonsterComponentEntry monstCompEntry in product.Monsters)
				{
					if (!_featureCounts.ContainsKey(monstCompEntry.monster))
						_featureCounts.Add(monstCompEntry.monster, monstCompEntry.count);
					else
						_featureCounts[monstCompEntry.monster] += monstCompEntry.count;
				}
				
				foreach (ItemComponentEntry itemCompEntry in product.Items)
				{
					if (!_featureCounts.ContainsKey(itemCompEntry.item))
						_featureCounts.Add(itemCompEntry.item, itemCompEntry.count);
					else
						_featureCounts[itemCompEntry.item] += itemCompEntry.count;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true at the first monster with a positive count that has every required trait and
	/// none of the forbidden ones. Passing None for either mask turns that test off. Item keys fail
	/// the MonsterModel cast and are skipped.
	/// </summary>
	public bool Contains(MonsterTraits requiredTraits, MonsterTraits forbiddenTraits)
	{
		if (_featureCounts != null)
		{
			MonsterModel monster = null;
			foreach (FeatureModel model in _featureCounts.Keys)
			{
				if (_featureCounts[model] > 0)
				{
					monster = model as MonsterModel;
					if (monster != null)
					{
						if (requiredTraits == MonsterTraits.None || monster.HasAllTraits(requiredTraits))
						{
							if (forbiddenTraits == MonsterTraits.None || !monster.HasAnyTraits(forbiddenTraits))
								return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Takes one copy. Unknown models and counts already at zero are left unchanged, so a count
	/// never drops below zero.
	/// </summary>
	public void Use(FeatureModel model)
	{
		if (model == null) { return; }
		if (_featureCounts == null) { return; }
		if (!_featureCounts.ContainsKey(model)) { return; }
		
		int availableCount = _featureCounts[model];
		if (availableCount <= 0) { return; }

		_featureCounts[model] = Mathf.Max(availableCount-1, 0);
	}
	
	/// <summary>
	/// Zeroes the count in one step, e.g. 3 becomes 0, unlike Use, which would need three calls.
	/// </summary>
	public void UseAll(FeatureModel model)
	{
		if (model == null) { return; }
		if (_featureCounts == null) { return; }
		if (!_featureCounts.ContainsKey(model)) { return; }

		int availableCount = _featureCounts[model];
		if (availableCount <= 0) { return; }

		_featureCounts[model] = 0;
	}

	/// <summary>
	/// Adds one copy back with no upper limit. Only models already in the tally are affected.
	/// </summary>
	public void Release(FeatureModel model)
	{
		if (model == null) { return; }
		if (_featureCounts == null) { return; }
		if (!_featureCounts.ContainsKey(model)) { return; }

		++_featureCounts[model];
	}
	
	public IEnumerable<ItemModel> GetAvailableItems()
	{
		if (_featureCounts == null && _featureCounts.Keys != null)
			return null;
		
		// The query is lazy, so it reads counts as they are when the result is enumerated, not
		// when this method returns.
		return from available in _featureCounts.Keys.OfType<ItemModel>()
			   where _featureCounts[available] > 0
			   select available;
	}
	
	public IEnumerable<MonsterModel> GetAvailableMonsters()
	{
		if (_featureCounts == null)
			return null;
		
		return from available in _featureCounts.Keys.OfType<MonsterModel>()
				where _featureCounts[available] > 0
				select available;
	}
	
	/// <summary>
	/// Returns the first match in dictionary order. With availableOnly false, a monster whose
	/// copies are all used can still be returned.
	/// </summary>
	public MonsterModel GetMonster(int id, bool availableOnly)
	{
		if (_featureCounts == null)
			return null;
		
		return _featureCounts.Keys.OfType<MonsterModel>().FirstOrDefault(model => model.Id == id && (!availableOnly || _featureCounts[model] > 0));
	}
	
	public MonsterModel GetMonster(string assetName, bool availableOnly)
	{
		if (_featureCounts == null)
			return null;
		
		// The third argument of string.Compare makes the asset-name match ignore case.
		return _featureCounts.Keys.OfType<MonsterModel>().FirstOrDefault(model => string.Compare(model.name, assetName, true) == 0 && (!availableOnly || _featureCounts[model] > 0));
	}
	
	public void PrintAvailableFeatures()
	{
		if (_featureCounts != null)
		{
			foreach (KeyValuePair<FeatureModel, int> keyValuePair in _featureCounts.OrderBy(keyValuePair => keyValuePair.Key.name))
			{
			}
		}
	}
}
