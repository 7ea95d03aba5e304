/*
 * Fills numbered placeholders in a localized string with values picked at runtime: investigator
 * names, items, monsters, tiles, rooms, FSM variables, player count or other localization keys. A
 * packet owns five inserts. CalculateArguments counts the distinct placeholders,
 * ResolveLocalization marks that many leading inserts as used, resolves each one and formats the
 * string. ResolveInsert writes the chosen value into the insert's compressed fields and passes
 * them to DecompressInsert, which turns them into display text. Resolving can spawn items and
 * monsters as a side effect.
 */
using HutongGames.PlayMaker;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace FENVIBEX.MoM
{
  [Serializable]
  public class MoM_LocalizationPacket : LocalizationPacket
  {
    /// <summary>
    /// Five entries after construction; the entry at index i supplies placeholder {i}.
    /// </summary>
    public PacketInsert[] Inserts;
    /// <summary>
    /// Last successfully formatted text; not updated when formatting fails or when the text has no
    /// placeholders or more than five.
    /// </summary>
    public string LocalizedValue;
    [SerializeField]
    private int _argCount;
    /// <summary>
    /// Matches from the last count that found text; a missing or empty key sets the count to 0 but
    /// leaves the old matches here.
    /// </summary>
    private MatchCollection _matches;
    /// <summary>
    /// Per-resolution pools: entries are removed as they are drawn, so several inserts of one kind
    /// get different values until a pool runs out.
    /// </summary>
    private List<InvestigatorModel> _investigatorPool;
    private List<MoM_MapTile> _tilePool;
    private List<RoomModel> _roomPool;

    /// <summary>
    /// A packet with no key, whose inserts all default to a random investigator.
    /// </summary>
    public MoM_LocalizationPacket()
      : this(null, LocalizationFilterType.RandomInvestigator)
    {
    }

    public MoM_LocalizationPacket(string key, LocalizationFilterType defaultFilterType)
      : base(key)
    {
      // Runs before the inserts exist; it only uses the key and sets the counts.
      this.CalculateArguments();
      this.Inserts = new PacketInsert[5];
      for (int index = 0; index < 5; ++index)
      {
        this.Inserts[index] = new PacketInsert();
        this.Inserts[index].Filter = defaultFilterType;
      }
    }

    public int UniqueArgCount
    {
      get
      {
        return this._argCount;
      }
    }

    public MatchCollection ArgMatches
    {
      get
      {
        return this._matches;
      }
    }

    public PacketInsert GetInsert(int index)
    {
      return this.Inserts[index];
    }

    /// <summary>
    /// Counts distinct tokens of the form {n} or {-n} in the localized text. Example: "{0} hands
    /// {1} to {0}" gives three matches but two distinct values, so the count is 2. Tokens are
    /// compared as text, so {0} and {00} count separately. A missing or empty key gives 0.
    /// </summary>
    public int CalculateArguments()
    {
      if (string.IsNullOrEmpty(this.Key) || !Localization.Exists(this.Key))
      {
        this._argCount = 0;
        return 0;
      }
      this._matches = Regex.Matches(Localization.Get(this.Key), "\\{(-?\\d+)\\}");
      if (this._matches == null || this._matches.Count == 0)
      {
        this._argCount = 0;
        return 0;
      }
      this._argCount = this._matches.Cast<Match>().Select(m => m.Value).Distinct().Count();
      return this._argCount;
    }

    public string ResolveLocalization()
    {
      GameObject altMessageSource;
      return this.ResolveLocalization(out altMessageSource);
    }

    /// <summary>
    /// Re-counts the arguments on each call, so a changed Key is picked up. Text with no
    /// placeholders is returned as is, and more than five returns the raw key.
    /// </summary>
    public string ResolveLocalization(out GameObject altMessageSource)
    {
      altMessageSource = null;
      this.CalculateArguments();
      if (this.UniqueArgCount == 0)
        return Localization.Get(this.Key);
      if (this.UniqueArgCount > 5)
        return this.Key;
      string localized = null;
      try
      {
        string localizationKey = this.Key;
        string[] insertValues = new string[this.Inserts.Length];
        // Pools are rebuilt on every call, so draws from an earlier resolution do not carry over.
        this._investigatorPool = null;
        this._tilePool = MoM_MapTileManager.GetCurrentTilesCopy();
        this._roomPool = MoM_RoomManager.GetAllRoomsCopy(true);
        int randomInvestigatorCount = 0;
        for (int index = 0; index < this.Inserts.Length; ++index)
        {
          if (this.Inserts[index] != null)
          {
            // Inserts at or beyond the placeholder count are marked unused, which assumes
            // placeholders run upward from {0}.
            this.Inserts[index].IsUsed = index < this.UniqueArgCount;
            if (this.Inserts[index].IsUsed && this.Inserts[index].Filter == LocalizationFilterType.RandomInvestigator)
              ++randomInvestigatorCount;
          }
        }
        // With one random-investigator insert no pool is made and the manager's own random pick is
        // used. With two or more, each insert draws from a copy of the list. Example: two such
        // inserts and four investigators give two different names.
        if (randomInvestigatorCount > 1)
          this._investigatorPool = new List<InvestigatorModel>(MoM_InvestigatorManager.Investigators);
        for (int index = 0; index < this.Inserts.Length; ++index)
        {
          if (this.Inserts[index].IsUsed)
          {
            // Each call resets the out value first, so only the last used insert decides
            // altMessageSource.
            insertValues[index] = this.ResolveInsert(this.Inserts[index], out altMessageSource);
            // A used random-investigator insert that lands on a female investigator switches the
            // whole string to the key with "_ALT" appended.
            if (this.Inserts[index].Filter == LocalizationFilterType.RandomInvestigator && this.Inserts[index].Gender == InvestigatorGender.Female)
              localizationKey = this.Key + "_ALT";
          }
        }
        // Unused slots stay null and format as empty text; a token outside 0..4, such as {-1},
        // makes string.Format throw, which is caught below.
        localized = string.Format(Localization.Get(localizationKey), (object[]) insertValues);
      }
      catch (FormatException ex)
      {
        // On a format error the key itself is returned.
        DebugBehaviour.LogError(ex.Message);
        return this.Key;
      }
      this.LocalizedValue = localized;
      return localized;
    }

    /// <summary>
    /// Uses the counts from the last CalculateArguments call, which the constructor and
    /// ResolveLocalization run. Each parsed placeholder index must lie in 0..4 and be below the
    /// distinct count; no placeholders at all is valid.
    /// </summary>
    public bool IsValid(out string errorMessage)
    {
      errorMessage = null;
      if (this.UniqueArgCount > 0)
      {
        if (this.UniqueArgCount > 5)
        {
          errorMessage = "Cannot have more than 5 unique arguments!";
          return false;
        }
        if (this.ArgMatches != null)
        {
          int placeholderIndex = 0;
          foreach (Match match in this.ArgMatches)
          {
            if (match.Success && int.TryParse(match.Groups[1].Value, out placeholderIndex))
            {
              if (placeholderIndex < 0)
              {
                errorMessage = "Invalid Index detected. Index must be greater than 0";
                return false;
              }
              if (placeholderIndex >= 5)
              {
                errorMessage = "Invalid Index detected. Index must be less than 5";
                return false;
              }
              if (placeholderIndex >= this.UniqueArgCount)
              {
                errorMessage = "Invalid Index detected. Argument indexing starts at 0.";
                return false;
              }
            }
          }
        }
      }
      return true;
    }

    public static string DecompressInsert(PacketInsert insert)
    {
      return DecompressInsert((int) insert.Filter, insert.CompressedIntData, insert.CompressedStringData, insert.CompressedExtraData);
    }

    /// <summary>
    /// Turns compressed insert data back into display text; an unknown type or an out-of-range
    /// index gives an empty string.
    /// </summary>
    public static string DecompressInsert(int insertType, int intData, string stringData, int extraData = 0)
    {
      string insertText = string.Empty;
      switch ((LocalizationFilterType) insertType)
      {
        case LocalizationFilterType.RandomInvestigator:
          // intData is a position in the current investigator list, not an investigator id.
          if (intData >= 0 && intData < MoM_InvestigatorManager.Investigators.Count)
          {
            InvestigatorModel investigator = MoM_InvestigatorManager.Investigators[intData];
            if (investigator != null)
            {
              insertText = Localization.Get(investigator.Name.Key);
              break;
            }
            else
              break;
          }
          else
            break;
        case LocalizationFilterType.SpecificInvestigatorId:
          InvestigatorModel specificInvestigator = MoM_InvestigatorManager.GetInvestigator(intData);
          if (specificInvestigator != null)
          {
            insertText = Localization.Get(specificInvestigator.Name.Key);
            break;
          }
          else
            break;
        case LocalizationFilterType.Variable_Int:
        case LocalizationFilterType.PlayerCount:
          // Example: a player count of 3 with a Delta of -1 prints "2".
          insertText = (intData + extraData).ToString();
          break;
        case LocalizationFilterType.Variable_Bool:
          // Only 1 reads as true; any other value prints "false".
          insertText = intData != 1 ? "false" : "true";
          break;
        case LocalizationFilterType.MostRecentItem:
        case LocalizationFilterType.RandomItem:
        case LocalizationFilterType.MostRecentMonster:
        case LocalizationFilterType.RandomMonster:
        case LocalizationFilterType.RandomTile:
        case LocalizationFilterType.RandomRoom:
        case LocalizationFilterType.RandomLocalizationKey:
        case LocalizationFilterType.SpecificLocalizationKey:
        case LocalizationFilterType.Variable_String:
          // These types all store a localization key in stringData, and the text is looked up
          // here.
          insertText = Localization.Get(stringData);
          break;
      }
      return insertText;
    }

    /// <summary>
    /// Sets the insert's compressed fields from the current game state and returns the decompressed
    /// text. Each case starts with a bracketed label, which is returned unchanged when nothing can
    /// be chosen.
    /// </summary>
    private string ResolveInsert(PacketInsert insert, out GameObject altMessageSource)
    {
      altMessageSource = null;
      if (!insert.IsUsed)
        return string.Empty;
      ItemModel itemModel = null;
      string result = string.Empty;
      switch (insert.Filter)
      {
        case LocalizationFilterType.RandomInvestigator:
          result = "(Random Investigator)";
          InvestigatorModel investigatorModel = this._investigatorPool == null || this._investigatorPool.Count <= 0 ? MoM_InvestigatorManager.GetRandomInvestigator(true) : FENVIBEXTools.GetRandomElementAndRemove<InvestigatorModel>(this._investigatorPool);
          if (investigatorModel != null)
          {
            insert.CompressedIntData = MoM_InvestigatorManager.Investigators.IndexOf(investigatorModel);
            insert.CompressedExtraData = (int) investigatorModel.Gender;
            insert.Gender = investigatorModel.Gender;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.MostRecentItem:
          result = "(Current Item)";
          // With no current item this falls back to the random-item path, which also spawns the
          // chosen item.
          MoM_NodeItem currentItem = MoM_ItemManager.CurrentItem;
          if (currentItem != null)
          {
            insert.CompressedStringData = currentItem.ItemName.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
          {
            result = "(Random Item)";
            itemModel = MoM_ItemManager.GetRandomItem(insert.ItemFilter, insert.IncludeItemTraits, insert.ExcludeItemTraits);
            if (itemModel != null)
            {
              // Picking a random item also spawns it.
              MoM_ItemManager.SpawnItem(itemModel);
              insert.CompressedStringData = itemModel.Name.Key;
              result = DecompressInsert(insert);
              break;
            }
            else
              break;
          }
        case LocalizationFilterType.RandomItem:
          result = "(Random Item)";
          itemModel = MoM_ItemManager.GetRandomItem(insert.ItemFilter, insert.IncludeItemTraits, insert.ExcludeItemTraits);
          if (itemModel != null)
          {
            MoM_ItemManager.SpawnItem(itemModel);
            insert.CompressedStringData = itemModel.Name.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.MostRecentMonster:
          result = "(Most Recent Monster)";
          MoM_NodeMonster mostRecentMonster = MoM_MonsterManager.MostRecentMonster;
          if (mostRecentMonster != null)
          {
            insert.CompressedStringData = mostRecentMonster.MonsterName.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.RandomMonster:
          result = "(Random Monster)";
          MonsterModel randomMonster = MoM_MonsterManager.GetRandomMonster(insert.IncludeMonsterTraits, insert.ExcludeMonsterTraits);
          if (randomMonster != null)
          {
            // The spawn call is made whether or not a spawn point is set; only when one is set
            // does the spawned monster's object become the alternate message source.
            MoM_NodeMonster monster = MoM_MonsterManager.SpawnMonsterOnSpawnPoint(insert.MonsterSpawnPoint, randomMonster, null);
            if (insert.MonsterSpawnPoint != null)
              altMessageSource = monster.gameObject;
            insert.CompressedStringData = randomMonster.Name.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.RandomTile:
          result = "(Random Tile)";
          // Draws from this resolution's tile copy while it has entries, so several tile inserts
          // differ; once it is empty, any current tile may repeat.
          MoM_MapTile mapTile = this._tilePool == null || this._tilePool.Count <= 0 ? MoM_MapTileManager.GetRandomCurrentTile() : FENVIBEXTools.GetRandomElementAndRemove<MoM_MapTile>(this._tilePool);
          if (mapTile != null && mapTile.Model != null)
          {
            insert.CompressedStringData = mapTile.Model.Name.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.RandomRoom:
          result = "(Random Room)";
          // Same pooling as tiles, falling back to the room manager's random current room once the
          // copy is empty.
          RoomModel roomModel = this._roomPool == null || this._roomPool.Count <= 0 ? MoM_RoomManager.GetRandomCurrentRoom(false) : FENVIBEXTools.GetRandomElementAndRemove<RoomModel>(this._roomPool);
          if (roomModel != null)
          {
            insert.CompressedStringData = roomModel.Name.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.Variable_Int:
          result = "(Variable Int)";
          if (insert.VariableInt != null)
          {
            insert.CompressedIntData = insert.VariableInt.Value;
            // Delta is stored as extra data so DecompressInsert prints the value plus Delta.
            insert.CompressedExtraData = (int) insert.Delta;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.Variable_Bool:
          result = "(Variable Bool)";
          // A missing FSM bool reads as false.
          bool variableValue = insert.VariableBool != null && insert.VariableBool.Value;
          insert.CompressedIntData = !variableValue ? 0 : 1;
          result = DecompressInsert(insert);
          break;
        case LocalizationFilterType.Variable_String:
          result = "(Variable String)";
          insert.CompressedStringData = insert.VariableString == null ? null : insert.VariableString.Value;
          result = DecompressInsert(insert);
          break;
        case LocalizationFilterType.PlayerCount:
          result = "(Player Count)";
          insert.CompressedIntData = GameData.PlayerCount;
          insert.CompressedExtraData = (int) insert.Delta;
          result = DecompressInsert(insert);
          break;
        case LocalizationFilterType.RandomLocalizationKey:
          result = "(Random Localization Key)";
          // Options without a key are dropped before the weighted pick, so their weights have no
          // effect. If the returned index is out of range, the label stays.
          WeightedKey[] validOptions = insert.LocalizationOptions.Where(opt => opt != null && !string.IsNullOrEmpty(opt.Key)).ToArray();
          int randomWeightedIndex = FENVIBEXTools.GetRandomWeightedIndex(validOptions.Select(opt => opt.Weight));
          if (randomWeightedIndex >= 0 && randomWeightedIndex < validOptions.Length)
          {
            insert.CompressedStringData = validOptions[randomWeightedIndex].Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.SpecificLocalizationKey:
          result = "(Specific Localization Key)";
          if (insert.SpecificLocalizationKey != null && !string.IsNullOrEmpty(insert.SpecificLocalizationKey.Key))
          {
            insert.CompressedStringData = insert.SpecificLocalizationKey.Key;
            result = DecompressInsert(insert);
            break;
          }
          else
            break;
        case LocalizationFilterType.SpecificInvestigatorId:
          result = "(Investigator Id)";
          // With no variable, -1 is passed to the investigator lookup.
          insert.CompressedIntData = insert.VariableInt == null ? -1 : insert.VariableInt.Value;
          result = DecompressInsert(insert);
          break;
      }
      return result;
    }

    /// <summary>
    /// Per-placeholder settings stored with the packet; the compressed fields hold runtime results
    /// only and are not serialized.
    /// </summary>
    [Serializable]
    public class PacketInsert
    {
      public const int kMaxLocalizationOptions = 10;
      public bool IsUsed;
      public LocalizationFilterType Filter;
      public MonsterModel Monster;
      public RoomModel Room;
      public ItemModel Item;
      public ItemFilter ItemFilter;
      public ItemTraits IncludeItemTraits;
      public ItemTraits ExcludeItemTraits;
      public MonsterTraits IncludeMonsterTraits;
      public MonsterTraits ExcludeMonsterTraits;
      public MoM_SpawnPoint MonsterSpawnPoint;
      public InvestigatorGender Gender;
      public FsmInt VariableInt;
      public FsmBool VariableBool;
      public FsmString VariableString;
      public int Delta;
      [NonSerialized]
      public int CompressedIntData;
      [NonSerialized]
      public string CompressedStringData;
      [NonSerialized]
      public int CompressedExtraData;
      public bool IsRandomItem;
      public bool IsRandomRoom;
      public bool IsRandomMonster;
      public WeightedKey[] LocalizationOptions;
      public LocalizationPacket SpecificLocalizationKey;

      /// <summary>
      /// Starts with four empty weighted options and an empty packet for the specific key.
      /// </summary>
      public PacketInsert()
      {
        this.IsRandomItem = true;
        this.IsRandomRoom = true;
        this.IsRandomMonster = true;
        this.LocalizationOptions = new WeightedKey[4]
        {
          new WeightedKey(),
          new WeightedKey(),
          new WeightedKey(),
          new WeightedKey()
        };
        this.SpecificLocalizationKey = new LocalizationPacket();
      }
    }

    /// <summary>
    /// One candidate key and its relative weight for a random pick.
    /// </summary>
    [Serializable]
    public class WeightedKey
    {
      public float Weight;
      public string Key;
    }
  }
}
