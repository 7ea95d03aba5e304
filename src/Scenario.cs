using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FENVIBEX.Common;
using FENVIBEX.MoM;

/// <summary>
/// One scenario of the database: its texts, store id, variants, and the items, monsters and mythos
/// events it reserves or excludes.
/// </summary>
[Serializable]
public class Scenario : ModelBase
{
	[SerializeField]
	private LocalizationPacket _name;
	[SerializeField]
	private LocalizationPacket _description;
	[SerializeField]
	private LocalizationPacket _iconKey;
	[SerializeField]
	private string _abbreviation;
	[SerializeField]
	private int _difficultyLevel;
	[SerializeField]
	private int _minDuration;
	[SerializeField]
	private int _maxDuration;
	[SerializeField]
	private RuntimeTexture _image;

	[SerializeField]
	private bool _isIAP;
	[SerializeField]
	private IAPSKU _sku;

	[SerializeField]
	private ScenarioVariant[] _variants;
	[SerializeField]
	private Cutscene _prologueCutscene;
	[SerializeField]
	private int _startingClueTokens;

	/// <summary>
	/// Items every game of this scenario starts with, besides those of the investigators.
	/// </summary>
	[SerializeField]
	private InitialItem[] _startingItems;
	[SerializeField]
	private ItemModel[] _blacklistedItems;
	[SerializeField]
	private ItemModel[] _reservedItems;
	[SerializeField]
	private ItemModel[] _initialItemsAlreadyInScene;
	[SerializeField]
	private MonsterModel[] _reservedMonsters;

	[SerializeField]
	private MythosEventTypeModel[] _mythosEventTypes;
	[SerializeField]
	private MythosEventModel[] _blacklistedMythosEvents;

	/// <summary>
	/// Replaced at start-up from the "localization/languages" bundle; English until then.
	/// </summary>
	[SerializeField]
	private string[] _textLanguagesSupported = new string[] { "en" };
	[SerializeField]
	private string[] _audioLanguagesSupported = new string[] { "en" };

	[NonSerialized]
	private List<ItemModel> _generatedStartingItems;

	public LocalizationPacket Name
	{
		get { return _name; }
	}

	public LocalizationPacket Description
	{
		get { return _description; }
	}

	public LocalizationPacket IconKey
	{
		get { return _iconKey; }
	}

	public string Abbreviation
	{
		get { return _abbreviation; }
	}

	public int DifficultyLevel
	{
		get { return _difficultyLevel; }
	}

	public int MinDuration
	{
		get { return _minDuration; }
	}

	public int MaxDuration
	{
		get { return _maxDuration; }
	}

	public RuntimeTexture Image
	{
		get { return _image; }
	}

	public bool IsIAP
	{
		get { return _isIAP; }
	}

	public ScenarioVariant[] Variants
	{
		get { return _variants; }
	}

	public Cutscene PrologueCutscene
	{
		get { return _prologueCutscene; }
	}

	public int StartingClueTokens
	{
		get { return _startingClueTokens; }
	}

	public ItemModel[] BlacklistedItems
	{
		get { return _blacklistedItems; }
	}

	public ItemModel[] ReservedItems
	{
		get { return _reservedItems; }
	}

	public ItemModel[] InitialItemsAlreadyInScene
	{
		get { return _initialItemsAlreadyInScene; }
	}

	public MonsterModel[] ReservedMonsters
	{
		get { return _reservedMonsters; }
	}

	public MythosEventTypeModel[] MythosEventTypes
	{
		get { return _mythosEventTypes; }
	}

	public MythosEventModel[] BlacklistedMythosEvents
	{
		get { return _blacklistedMythosEvents; }
	}

	public string[] TextLanguagesSupported
	{
		get { return _textLanguagesSupported; }
		set { _textLanguagesSupported = value; }
	}

	public string[] AudioLanguagesSupported
	{
		get { return _audioLanguagesSupported; }
		set { _audioLanguagesSupported = value; }
	}

	/// <summary>
	/// The items of the last GenerateStartingItems call; null before the first.
	/// </summary>
	public IEnumerable<ItemModel> GeneratedStartingItems
	{
		get { return _generatedStartingItems; }
	}

	/// <summary>
	/// The store id of this scenario for the platform the game was built for.
	/// </summary>
	public string GetSKU()
	{
		return _sku.Steam;
	}

	/// <summary>
	/// Playable when at least one variant needs no product missing from the user's collection.
	/// </summary>
	public bool IsAvailable()
	{
		if (_variants == null)
			return false;

		return _variants.Any(v => v != null && UserCollectionManager.IsAllOwned(v.RequiredAdditionalProducts, true));
	}

	/// <summary>
	/// Variants are named by the scene they load.
	/// </summary>
	public ScenarioVariant GetVariantByName(string sceneName)
	{
		if (_variants == null || string.IsNullOrEmpty(sceneName))
			return null;

		return _variants.FirstOrDefault(v => v != null && v.SceneName == sceneName);
	}

	public bool IsLanguageTextSupported(string languageCode)
	{
		return IsLanguageInList(_textLanguagesSupported, languageCode);
	}

	public bool IsLanguageAudioSupported(string languageCode)
	{
		return IsLanguageInList(_audioLanguagesSupported, languageCode);
	}

	/// <summary>
	/// Deals the starting items from the user's collection: the scenario's own, then each investigator's
	/// specific items and random picks. Blacklisted, reserved and already placed items are never dealt,
	/// and no item is dealt more often than the collection has copies. The copies are given back to the
	/// collection afterwards, so spawning the items takes them. The result is kept in GeneratedStartingItems.
	/// </summary>
	public List<ItemModel> GenerateStartingItems(List<InvestigatorModel> investigators)
	{
		AvailableComponentsManager collection = MoMDBManager.CollectionManager;
		List<ItemModel> items = new List<ItemModel>();

		if (_startingItems != null)
		{
			foreach (InitialItem initialItem in _startingItems)
			{
				if (initialItem == null)
					continue;

				ItemModel item = null;
				switch (initialItem.mode)
				{
				case ItemSelectionMode.ASSIGNED:
					item = initialItem.item;
					break;
				case ItemSelectionMode.RANDOM:
					item = PickRandomItem(collection, t => true, initialItem.Traits, 0);
					break;
				case ItemSelectionMode.RANDOM_COMMON:
					item = PickRandomItem(collection, t => t == ItemType.Common, initialItem.Traits, 0);
					break;
				case ItemSelectionMode.RANDOM_SPELL:
					item = PickRandomItem(collection, t => t == ItemType.Spell, initialItem.Traits, 0);
					break;
				case ItemSelectionMode.RANDOM_UNIQUE:
					item = PickRandomItem(collection, t => t == ItemType.Unique, initialItem.Traits, 0);
					break;
				}
				DealItem(collection, items, item);
			}
		}

		if (investigators != null)
		{
			foreach (InvestigatorModel investigator in investigators)
			{
				if (investigator == null || investigator.SpecificStartingItems == null)
					continue;

				foreach (ItemModel item in investigator.SpecificStartingItems)
					DealItem(collection, items, item);
			}

			foreach (InvestigatorModel investigator in investigators)
			{
				if (investigator == null || investigator.RandomStartingItems == null)
					continue;

				foreach (InitialItemRandom random in investigator.RandomStartingItems)
				{
					if (random == null)
						continue;

					Func<ItemType, bool> typeFilter;
					switch (random.Filter)
					{
					case ItemFilter.Spells:
						typeFilter = t => t == ItemType.Spell;
						break;
					case ItemFilter.Common_Items:
						typeFilter = t => t == ItemType.Common;
						break;
					default:
						typeFilter = t => t == ItemType.Spell || t == ItemType.Common;
						break;
					}
					DealItem(collection, items, PickRandomItem(collection, typeFilter, random.IncludeTraits, random.ExcludeTraits));
				}
			}
		}

		if (collection != null)
		{
			foreach (ItemModel item in items)
				collection.Release(item);
		}

		_generatedStartingItems = items;
		return items;
	}

	private void DealItem(AvailableComponentsManager collection, List<ItemModel> items, ItemModel item)
	{
		if (item == null || IsExcludedItem(item))
			return;
		if (collection != null && collection.GetAvailableCount(item) <= 0)
			return;

		if (collection != null)
			collection.Use(item);
		items.Add(item);
	}

	private ItemModel PickRandomItem(AvailableComponentsManager collection, Func<ItemType, bool> typeFilter, ItemTraits includeTraits, ItemTraits excludeTraits)
	{
		if (collection == null)
			return null;

		IEnumerable<ItemModel> available = collection.GetAvailableItems();
		if (available == null)
			return null;

		List<ItemModel> candidates = available.Where(item => typeFilter(item.Type)
			&& item.HasAllTraits(includeTraits)
			&& !item.HasAnyTraits(excludeTraits)
			&& !IsExcludedItem(item)).ToList();
		if (candidates.Count == 0)
			return null;

		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	private bool IsExcludedItem(ItemModel item)
	{
		return (_blacklistedItems != null && _blacklistedItems.Contains(item))
			|| (_reservedItems != null && _reservedItems.Contains(item))
			|| (_initialItemsAlreadyInScene != null && _initialItemsAlreadyInScene.Contains(item));
	}

	private static bool IsLanguageInList(string[] languages, string languageCode)
	{
		if (languages == null || string.IsNullOrEmpty(languageCode))
			return false;

		return languages.Any(code => string.Compare(code, languageCode, StringComparison.OrdinalIgnoreCase) == 0);
	}
}
