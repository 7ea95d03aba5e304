/*
 * A serialized asset holding the game's content arrays, with lookup, filter and random-pick
 * helpers over them. Most lookups return the first match by id or name, or null when nothing
 * matches. The random puzzle pickers share one scheme: narrow by size where the puzzle type has
 * one, then by an inclusive difficulty range. If the range leaves nothing, they pick from the
 * wider set instead. Investigator availability is computed from UserCollectionManager's product
 * collection. UnloadRuntimeAssets releases assets held by items, monsters and loaded mythos event
 * logic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using FENVIBEX.MoM;

public class MoMDatabase : ScriptableObject
{
	/// <summary>
	/// DB_FILE and TEMPLATES_PATH are built by appending to DB_PATH, so moving the folder needs a
	/// change here only.
	/// </summary>
	public const string DB_PATH = "Assets/Resources/Database/";
	public const string DB_FILE = DB_PATH + "Database.Asset";
	public const string TEMPLATES_PATH = DB_PATH + "Templates/";
	
	[SerializeField]
	ProductModel[] _products;
	[SerializeField]
	InvestigatorModel[] _investigators;
	[SerializeField]
	MonsterModel[] _monsters;
	[SerializeField]
	ItemModel[] _items;
	[SerializeField]
	MythosEventModel[] _mythosEvents;
	[SerializeField]
	RoomModel[] _rooms;
	[SerializeField]
	Scenario[] _scenarios;
	[SerializeField]
	SlidePuzzleModel[] _puzzlesSlide;
	[SerializeField]
	LockPuzzleModel[] _puzzlesLock;
	[SerializeField]
	TowerPuzzleModel[] _puzzlesTower;
	[SerializeField]
	PipePuzzleModel[] _puzzlesPipe;

	[SerializeField]
	ProductModel _debugProduct;
	
	public InvestigatorModel[] Investigators
	{
		get{ return _investigators; }
	}
	
	public MonsterModel[] Monsters
	{
		get{ return _monsters; }
	}
	
	public ItemModel[] Items
	{
		get{ return _items; }
	}
	
	public MythosEventModel[] MythosEvents
	{
		get{ return _mythosEvents; }
	}
	
	public Scenario GetScenario(int id)
	{
		// Skips null entries. Returns null when the array is missing or no id matches.
		return (_scenarios != null) ? _scenarios.FirstOrDefault(s => (s != null && s.Id == id)) : null;
	}
	
	public Scenario GetScenarioByName(string scenarioNameKey)
	{
		// Compares against the scenario name's localization key rather than translated text,
		// ignoring case.
		return (_scenarios != null) ? _scenarios.FirstOrDefault(s => (s != null && s.Name != null && String.Compare(s.Name.Key,scenarioNameKey,true) == 0)) : null;
	}
	
	public Scenario GetScenarioBySceneName(string sceneName)
	{
		// A scenario matches when any of its variants uses this scene name. This comparison is
		// case-sensitive, unlike the name lookups.
		return (_scenarios != null) ? _scenarios.FirstOrDefault(s => (s != null && s.Variants.Any(sv => (sv != null && sv.SceneName == sceneName)))) : null;
	}
	
	/// <summary>
	/// Asks each scenario in array order for its variant and returns the first non-null one.
	/// </summary>
	public ScenarioVariant GetVariantByName(string sceneName)
	{
		ScenarioVariant sv = null;
		
		int count = _scenarios.Length;
		for( int i=0; i<count; i++ )
		{
			if( _scenarios[i] != null  )
			{
				sv = _scenarios[i].GetVariantByName(sceneName);
				if( sv != null )
				{
					return sv;
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gathers SKUs of in-app-purchase scenarios and drops null or empty ones. When none qualify,
	/// the result is an empty list, not null.
	/// </summary>
	public IEnumerable<string> GetIAPSKUs()
	{
		List<string> skus = new List<string>();
		
		IEnumerable<Scenario> iaps = _scenarios.Where(s => s.IsIAP);
		if( iaps != null )
		{
			foreach( Scenario iap in iaps )
			{
				string sku = iap.GetSKU();
				
				if( !String.IsNullOrEmpty(sku) )
				{
					skus.Add(sku);
				}
			}
		}
		
		return skus;
	}
	
	public ProductModel GetProductByCode(string code)
	{
		// Uses an exact, case-sensitive match on ProductCode only. Equivalent product codes are
		// not consulted here.
		return GetProducts().FirstOrDefault(p => p.ProductCode == code);
	}
	
	public IEnumerable<ProductModel> GetProducts()
	{
		return _products;
	}
	
	public IEnumerable<ProductModel> GetProductsByLine(ProductLine line)
	{
		return GetProducts().Where(p => p.Line == line);
	}
	
	/// <summary>
	/// With ownedOnly false, the raw scenario array is returned unfiltered.
	/// </summary>
	public IEnumerable<Scenario> GetAvailableScenarios(bool ownedOnly)
	{
		if (ownedOnly)
			return _scenarios.Where(s => s.IsAvailable());
		
		return _scenarios;
	}
	
	public IEnumerable<InvestigatorModel> GetAvailableInvestigators()
	{
		// A set keeps an investigator who comes with several owned products from appearing more
		// than once.
		HashSet<InvestigatorModel> availableInvestigators = new HashSet<InvestigatorModel>();
		
		Dictionary<ProductModel, int> ownedProducts = UserCollectionManager.GetProductCollection();
		foreach (ProductModel prodKey in ownedProducts.Keys)
		{
			if (ownedProducts[prodKey] > 0)
				availableInvestigators.UnionWith(prodKey.Investigators);
		}
		
		// Sorts by the string Localization.Get returns for each name key, so the order follows the
		// active language.
		return availableInvestigators.OrderBy(i => Localization.Get(i.Name.Key));
	}
	
	/// <summary>
	/// Size is strict: no puzzle of that size gives null. Difficulty is loose: asking for 5 to 7
	/// when the size only has difficulties 1 and 2 still returns a random puzzle of that size.
	/// </summary>
	public SlidePuzzleModel GetRandomSlidePuzzle(PicturePuzzleManager.PicturePuzzleType size, int minDifficulty, int maxDifficulty)
	{
		if (_puzzlesSlide == null)
			return null;
		
		IEnumerable<SlidePuzzleModel> matchingSize = _puzzlesSlide.Where(puzzle => puzzle != null && puzzle.Size == size);
		if ((matchingSize == null) || (matchingSize.Count() == 0))
			return null;
		
		IEnumerable<SlidePuzzleModel> withinDifficulty = matchingSize.Where(puzzle => (puzzle.Difficulty >= minDifficulty) && (puzzle.Difficulty <= maxDifficulty));
		if ((withinDifficulty == null) || (withinDifficulty.Count() == 0))
			return matchingSize.GetRandomElement();
		
		return withinDifficulty.GetRandomElement();
	}
	
	public int GetSlidePuzzleCountofSize(PicturePuzzleManager.PicturePuzzleType size, int difficulty)
	{
		// Returns -1 when the array is missing, which callers can tell apart from a real count of
		// 0.
		if (_puzzlesSlide == null)
			return -1;
		
		IEnumerable<SlidePuzzleModel> matchingSizeAndDifficulty = _puzzlesSlide.Where(puzzle => puzzle != null && puzzle.Size == size && puzzle.Difficulty == difficulty);
		return matchingSizeAndDifficulty.Count();
	}
	
	/// <summary>
	/// Lock puzzles have no size, so when no puzzle falls within the inclusive range, the pick
	/// comes from the whole array.
	/// </summary>
	public LockPuzzleModel GetRandomLockPuzzle(int minDifficulty, int maxDifficulty)
	{
		if (_puzzlesLock == null)
			return null;
		
		IEnumerable<LockPuzzleModel> withinDifficulty = _puzzlesLock.Where(puzzle => (puzzle != null) && (puzzle.Difficulty >= minDifficulty) && (puzzle.Difficulty <= maxDifficulty));
		if ((withinDifficulty == null) || (withinDifficulty.Count() == 0))
			return _puzzlesLock.GetRandomElement();
		
		return withinDifficulty.GetRandomElement();
	}

	public int GetLockPuzzleCountofDifficulty(int difficulty)
	{
		if (_puzzlesLock == null)
			return -1;
		
		IEnumerable<LockPuzzleModel> matchingDifficulty = _puzzlesLock.Where(puzzle => puzzle != null && puzzle.Difficulty == difficulty);
		return matchingDifficulty.Count();
	}
	
	/// <summary>
	/// Uses the same size-then-difficulty fallback as the slide puzzle picker.
	/// </summary>
	public TowerPuzzleModel GetRandomTowerPuzzle(TowerPuzzleManager.TowerPuzzleType size, int minDifficulty, int maxDifficulty)
	{
		if (_puzzlesTower == null)
			return null;
		
		IEnumerable<TowerPuzzleModel> matchingSize = _puzzlesTower.Where(puzzle => puzzle != null && puzzle.Size == size);
		if ((matchingSize == null) || (matchingSize.Count() == 0))
			return null;
		
		IEnumerable<TowerPuzzleModel> withinDifficulty = matchingSize.Where(puzzle => (puzzle.Difficulty >= minDifficulty) && (puzzle.Difficulty <= maxDifficulty));
		if ((withinDifficulty == null) || (withinDifficulty.Count() == 0))
			return matchingSize.GetRandomElement();
		
		return withinDifficulty.GetRandomElement();
	}
	
	/// <summary>
	/// Counts tower puzzles of every size, since only difficulty is compared.
	/// </summary>
	public int GetTowerPuzzleCountofDifficulty(int difficulty)
	{
		if (_puzzlesTower == null)
			return -1;
		
		IEnumerable<TowerPuzzleModel> matchingDifficulty = _puzzlesTower.Where(puzzle => puzzle != null && puzzle.Difficulty == difficulty);
		return matchingDifficulty.Count();
	}
	
	/// <summary>
	/// Uses the same whole-array fallback as the lock puzzle picker when the difficulty range
	/// matches nothing.
	/// </summary>
	public PipePuzzleModel GetRandomPipePuzzle(int minDifficulty, int maxDifficulty)
	{
		if (_puzzlesPipe == null)
			return null;
		
		IEnumerable<PipePuzzleModel> withinDifficulty = _puzzlesPipe.Where(puzzle => (puzzle != null) && (puzzle.Difficulty >= minDifficulty) && (puzzle.Difficulty <= maxDifficulty));
		if ((withinDifficulty == null) || (withinDifficulty.Count() == 0))
			return _puzzlesPipe.GetRandomElement();
		
		return withinDifficulty.GetRandomElement();
	}
	
	public int GetPipePuzzleCountofDifficulty(int difficulty)
	{
		if (_puzzlesPipe == null)
			return -1;
		
		IEnumerable<PipePuzzleModel> matchingDifficulty = _puzzlesPipe.Where(puzzle => puzzle != null && puzzle.Difficulty == difficulty);
		return matchingDifficulty.Count();
	}
	
	public IEnumerable<MythosEventModel> GetMythosEventsForTypes(MythosEventTypeModel[] types)
	{
		// Keeps events whose type appears in the given array. The filter runs lazily when the
		// result is enumerated.
		return _mythosEvents.Where(e => types.Contains(e.Type));
	}
	
	public IEnumerable<MythosEventModel> GetMythosEventsForType(MythosEventTypeModel type)
	{
		return _mythosEvents.Where(e => type == e.Type);
	}
	
	public RoomModel GetRoomByName(string roomName)
	{
		if (_rooms == null)
			return null;
		
		// Matches the room name's localization key, ignoring case.
		return _rooms.FirstOrDefault(room => (room.Name != null) && (String.Compare(room.Name.Key,roomName,true) == 0));
	}
	
	public RoomModel GetRoomById(int roomId)
	{
		if (_rooms == null)
			return null;
		
		return _rooms.FirstOrDefault(room => (room.Id == roomId));
	}
	
	public void UnloadRuntimeAssets()
	{
		if( _items != null )
		{
			int count = _items.Length;
			for(int i=0; i<count;i++ )
			{
				if( _items[i] != null )
				{
					_items[i].UnloadAssets();
				}
			}
		}
		
		if( _monsters != null )
		{
			int count = _monsters.Length;
			for(int i=0; i<count;i++ )
			{
				if( _monsters[i] != null )
				{
					_monsters[i].UnloadAssets();
				}
			}
		}
		
		if (_mythosEvents != null)
		{
			int count = _mythosEvents.Length;
			for (int i=0; i<count;i++)
			{
				if (_mythosEvents[i] != null)
				{
					if (_mythosEvents[i].MythosEventLogic != null && _mythosEvents[i].MythosEventLogic.IsLoaded)
					{
						_mythosEvents[i].MythosEventLogic.Unload();
					}
				}
			}
		}
	}
}
