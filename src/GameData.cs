/*
 * Holds the running game's state: a single static GameDataModel plus PlayMaker global FSM
 * variables that scripts and FSMs read. Round and the threat values are written to both the model
 * and the FSM variables, and setters call registered handlers. The getters for TotalThreat,
 * UnspentThreat, MonsterCount and Aggression read only the FSM variables. Saving writes the model
 * to a binary file, and loading rebuilds its scenario, variant and investigator references from
 * stored ids. When a scene starts with no model, a debug game is built from the scene name and the
 * inspector's investigator list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class GameData : SingletonBehaviour<GameData>
{
	/// <summary>
	/// Null until Initialize runs; IsInitialized and most getters depend on it.
	/// </summary>
	private static GameDataModel s_model;

	private static IFormatter s_binaryFormatter;

	/// <summary>
	/// Investigators used only when the scene starts a debug game without a loaded model.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("_investigators")]
	private List<InvestigatorModel> _debugInvestigators = new List<InvestigatorModel>();

	private IntVarChangedDelegate RoundChanged;

	private IntVarChangedDelegate PlayerCountChanged;

	private IntVarChangedDelegate MonsterCountChanged;

	private IntVarChangedDelegate TotalThreatChanged;

	private IntVarChangedDelegate UnspentThreatChanged;

	/// <summary>
	/// FsmInt handles looked up on first use and reused, so the global variables are not searched
	/// by name on each access.
	/// </summary>
	private FsmInt _cachedTotalThreat;

	private FsmInt _cachedUnspentThreat;

	/// <summary>
	/// MoM_GamePhaseTransition waits on this before it builds its cards.
	/// </summary>
	public static bool IsInitialized
	{
		get
		{
			return s_model != null;
		}
	}

	public static string GameDataPath
	{
		get
		{
			return FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/GameData.dat";
		}
	}

	public static Scenario Scenario
	{
		get
		{
			return (s_model != null) ? s_model.GameScenario : null;
		}
	}

	public static ScenarioVariant ScenarioVariant
	{
		get
		{
			return (s_model != null) ? s_model.GameVariant : null;
		}
	}

	public static int Round
	{
		get
		{
			return (s_model == null) ? 0 : s_model.Round;
		}
	}

	/// <summary>
	/// Get counts the model's investigators and returns -1 when there is no model. Set writes only
	/// the FSM variable, so a set value is not read back by get.
	/// </summary>
	public static int PlayerCount
	{
		get
		{
			return (s_model == null || s_model.Investigators == null) ? (-1) : s_model.Investigators.Count;
		}
		set
		{
			PlayMakerGlobals.Instance.Variables.GetFsmInt("PlayerCount").Value = value;
		}
	}

	public static bool IsSavedGame
	{
		get
		{
			return (s_model != null) ? s_model.IsSavedGame : false;
		}
	}

	/// <summary>
	/// Returns 0 while no GameData instance exists.
	/// </summary>
	public static int TotalThreat
	{
		get
		{
			GameData gameData = s_instance as GameData;
			if (gameData == null)
			{
				return 0;
			}
			if (gameData._cachedTotalThreat == null)
			{
				gameData._cachedTotalThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("TotalThreat");
			}
			return gameData._cachedTotalThreat.Value;
		}
		set
		{
			GameData gameData = s_instance as GameData;
			if (gameData == null)
			{
				return;
			}
			// s_model is written before the FSM variable; with no model yet only the FSM variable is.
			if (s_model != null)
			{
				s_model.TotalThreat = value;
			}
			if (gameData._cachedTotalThreat == null)
			{
				gameData._cachedTotalThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("TotalThreat");
			}
			gameData._cachedTotalThreat.Value = value;
			if (gameData.TotalThreatChanged != null)
			{
				gameData.TotalThreatChanged(value);
			}
		}
	}

	public static int UnspentThreat
	{
		get
		{
			GameData gameData = s_instance as GameData;
			if (gameData == null)
			{
				return 0;
			}
			if (gameData._cachedUnspentThreat == null)
			{
				gameData._cachedUnspentThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat");
			}
			return gameData._cachedUnspentThreat.Value;
		}
		set
		{
			GameData gameData = s_instance as GameData;
			if (gameData == null)
			{
				return;
			}
			if (s_model != null)
			{
				s_model.UnspentThreat = value;
			}
			if (gameData._cachedUnspentThreat == null)
			{
				gameData._cachedUnspentThreat = PlayMakerGlobals.Instance.Variables.GetFsmInt("UnspentThreat");
			}
			gameData._cachedUnspentThreat.Value = value;
			if (gameData.UnspentThreatChanged != null)
			{
				gameData.UnspentThreatChanged(value);
			}
		}
	}

	public static int MonsterCount
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmInt("MonsterCount").Value;
		}
		// Handlers are called only on a real change, and they are called before the FSM variable
		// is written, so reading MonsterCount inside a handler still gives the old value.
		set
		{
			if (MonsterCount != value)
			{
				GameData gameData = s_instance as GameData;
				if (gameData != null && gameData.MonsterCountChanged != null)
				{
					gameData.MonsterCountChanged(value);
				}
				PlayMakerGlobals.Instance.Variables.GetFsmInt("MonsterCount").Value = value;
			}
		}
	}

	public static int Aggression
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmInt("Aggression").Value;
		}
		// Capped at PlayerCount + 6. Example: with 4 investigators the cap is 10; with no model
		// PlayerCount is -1, so the cap is 5.
		set
		{
			PlayMakerGlobals.Instance.Variables.GetFsmInt("Aggression").Value = Mathf.Min(value, PlayerCount + 6);
		}
	}

	public static bool IsFireBurning
	{
		get
		{
			return PlayMakerGlobals.Instance.Variables.GetFsmBool("FEATURE/FIRE").Value;
		}
		set
		{
			PlayMakerGlobals.Instance.Variables.GetFsmBool("FEATURE/FIRE").Value = value;
		}
	}

	public static bool IsDebugGame
	{
		get
		{
			return (s_model != null) ? s_model.IsDebugGame : false;
		}
	}

	/// <summary>
	/// PlayerCount is set from the data before s_model is assigned, and FSM globals are reset first
	/// so values from an earlier game are cleared.
	/// </summary>
	public static void Initialize(GameDataModel data)
	{
		MoM_Globals.ResetFsmGlobals();
		PlayerCount = data.Investigators.Count;
		s_model = data;
		MoM_InvestigatorManager.SetInvestigators(data.Investigators);
	}

	/// <summary>
	/// Both this class's file and GameSerializer's save file must exist.
	/// </summary>
	public static bool HasSaveData()
	{
		return File.Exists(GameDataPath) && GameSerializer.DoesSaveFileExist();
	}

	public static void ClearSavedGameData()
	{
		GameSerializer.DeleteSaveFile();
		if (File.Exists(GameDataPath))
		{
			File.Delete(GameDataPath);
		}
	}

	/// <summary>
	/// Returns null when there is no save or when the scenario or variant can no longer be found.
	/// Investigator ids are parsed with int.Parse, so a non-numeric entry throws a FormatException.
	/// Example: "3,7," splits into "3" and "7", and ids with no matching investigator are left out.
	/// </summary>
	public static GameDataModel LoadSavedGameData()
	{
		if (!HasSaveData())
		{
			return null;
		}
		GameDataModel gameDataModel = ReadGameDataFromDisk(GameDataPath);
		gameDataModel.GameScenario = MoMDBManager.DB.GetScenario(gameDataModel.ScenarioId);
		if (gameDataModel.GameScenario == null)
		{
			DebugBehaviour.LogError("Unable to find scenario with id: " + gameDataModel.ScenarioId);
			return null;
		}
		gameDataModel.GameVariant = MoMDBManager.DB.GetVariantByName(gameDataModel.VariantName);
		if (gameDataModel.GameVariant == null)
		{
			DebugBehaviour.LogError("Unable to find variant with name: " + gameDataModel.VariantName);
			return null;
		}
		string[] investigatorIds = gameDataModel.InvestigatorIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		InvestigatorModel investigatorModel = null;
		gameDataModel.Investigators = new List<InvestigatorModel>(investigatorIds.Length);
		for (int i = 0; i < investigatorIds.Length; i++)
		{
			investigatorModel = MoMDBManager.DB.Investigators.FirstOrDefault(investigator => investigator != null && investigator.Id == int.Parse(investigatorIds[i]));
			if (investigatorModel != null)
			{
				gameDataModel.Investigators.Add(investigatorModel);
			}
		}
		gameDataModel.IsSavedGame = true;
		return gameDataModel;
	}

	/// <summary>
	/// Needs s_model to be set. InvestigatorIds is built only when it is empty, so ids read from a
	/// loaded save are written back unchanged. Example: investigators with ids 3 and 7 give "3,7".
	/// </summary>
	public static void SaveGameData()
	{
		s_model.ClientVersion = FENVIBEX.Common.Version.AppVersion;
		if (s_model.GameScenario != null)
		{
			s_model.ScenarioId = s_model.GameScenario.Id;
		}
		if (s_model.GameVariant != null)
		{
			s_model.VariantName = s_model.GameVariant.SceneName;
		}
		if (string.IsNullOrEmpty(s_model.InvestigatorIds))
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < s_model.Investigators.Count; i++)
			{
				if (s_model.Investigators[i] != null)
				{
					stringBuilder.AppendFormat("{0},", s_model.Investigators[i].Id);
				}
			}
			// Removes the trailing comma. With no non-null investigators the builder stays empty.
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Remove(stringBuilder.Length - 1, 1);
			}
			s_model.InvestigatorIds = stringBuilder.ToString();
		}
		WriteGameDataToDisk(s_model, GameDataPath);
	}

	/// <summary>
	/// A model already present means a game was set up before this scene. Without one, the scene
	/// was opened directly and a debug game is started.
	/// </summary>
	protected override void Initialize()
	{
		if (s_model == null)
		{
			StartCoroutine(CoroutineInitializeDebugGame());
		}
	}

	/// <summary>
	/// Waits for the database, then looks up both the scenario and the variant by the active
	/// scene's name. Localization is loaded by the scenario's name key, or by the scene name when
	/// no scenario matches, in the saved language (default "en"). The game starts only when both
	/// lookups succeed.
	/// </summary>
	private IEnumerator CoroutineInitializeDebugGame()
	{
		Scene activeScene = SceneManager.GetActiveScene();
		string sceneName = activeScene.name;
		while (!MoMDBManager.IsInitialized)
		{
			yield return null;
		}
		Scenario debugScenario = MoMDBManager.DB.GetScenarioBySceneName(sceneName);
		ScenarioVariant variantFound = MoMDBManager.DB.GetVariantByName(sceneName);
		yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadScenarioLocalization((debugScenario == null) ? sceneName : debugScenario.Name.Key, FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en")));
		if (debugScenario != null && variantFound != null)
		{
			GameData.Initialize(new GameDataModel
			{
				GameScenario = debugScenario,
				GameVariant = variantFound,
				Investigators = _debugInvestigators,
				IsDebugGame = true
			});
			GameController.StartGame();
		}
		else
		{
			Debug.LogError("Unable to find the scenario/variant associated with this scene!");
		}
	}

	/// <summary>
	/// Clears the handlers, the model and the instance, so a later scene starts with no game state.
	/// </summary>
	protected override void Shutdown()
	{
		RoundChanged = null;
		PlayerCountChanged = null;
		MonsterCountChanged = null;
		TotalThreatChanged = null;
		UnspentThreatChanged = null;
		s_model = null;
		s_instance = null;
		base.Shutdown();
	}

	/// <summary>
	/// Adds to both the unspent and the total count, while spending and refunding change only the
	/// unspent count. Example: unspent 2 and total 5, then AddThreat(3) gives 5 and 8, and
	/// SpendThreat(4) then gives 1 and 8. No lower bound is applied.
	/// </summary>
	public static void AddThreat(int value)
	{
		if (!InstanceExists)
		{
			return;
		}
		UnspentThreat += value;
		TotalThreat += value;
	}

	public static void SpendThreat(int value)
	{
		if (!InstanceExists)
		{
			return;
		}
		UnspentThreat -= value;
	}

	public static void RefundThreat(int value)
	{
		if (!InstanceExists)
		{
			return;
		}
		UnspentThreat += value;
	}

	/// <summary>
	/// With notifyChange false the handler is skipped, but the model and the FSM variable are still
	/// updated. The handler runs before the FSM variable is written.
	/// </summary>
	public static void SetRound(int value, bool notifyChange)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			if (s_model != null)
			{
				s_model.Round = value;
			}
			if (notifyChange && gameData.RoundChanged != null)
			{
				gameData.RoundChanged(value);
			}
			PlayMakerGlobals.Instance.Variables.GetFsmInt("Round").Value = value;
		}
	}

	public static void UnregisterRoundChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.RoundChanged -= handler;
		}
	}

	/// <summary>
	/// Does nothing while no GameData instance exists, so a handler registered before it exists is
	/// not kept.
	/// </summary>
	public static void RegisterRoundChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.RoundChanged += handler;
		}
	}

	public static void UnregisterPlayerCountChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.PlayerCountChanged -= handler;
		}
	}

	public static void RegisterPlayerCountChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.PlayerCountChanged += handler;
		}
	}

	public static void UnregisterMonsterCountChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.MonsterCountChanged -= handler;
		}
	}

	public static void RegisterMonsterCountChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.MonsterCountChanged += handler;
		}
	}

	public static void UnregisterTotalThreatChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.TotalThreatChanged -= handler;
		}
	}

	public static void RegisterTotalThreatChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.TotalThreatChanged += handler;
		}
	}

	public static void UnregisterUnspentThreatChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.UnspentThreatChanged -= handler;
		}
	}

	public static void RegisterUnspentThreatChanged(IntVarChangedDelegate handler)
	{
		GameData gameData = s_instance as GameData;
		if (gameData != null)
		{
			gameData.UnspentThreatChanged += handler;
		}
	}

	/// <summary>
	/// Runs only when old PlayerPrefs data exists and there is no GameData.dat yet. Investigators
	/// were stored as name keys and are converted to ids. An unmatched scenario or variant leaves
	/// ScenarioId at 0 or VariantName null, and then LoadSavedGameData rejects the file.
	/// </summary>
	public static void UpgradeSaveData()
	{
		if (FENVIBEXPlayerPrefs.HasKey("PREF_KEY_SCENARIO") && !File.Exists(GameDataPath))
		{
			Debug.Log("Migrating save data out of PlayerPrefs...");
			GameDataModel gameDataModel = new GameDataModel();
			Scenario scenarioByName = MoMDBManager.DB.GetScenarioByName(FENVIBEXPlayerPrefs.GetString("PREF_KEY_SCENARIO", null));
			if (scenarioByName != null)
			{
				gameDataModel.ScenarioId = scenarioByName.Id;
			}
			ScenarioVariant variantByName = MoMDBManager.DB.GetVariantByName(FENVIBEXPlayerPrefs.GetString("PREF_KEY_SCENARIO_VARIANT", null));
			if (variantByName != null)
			{
				gameDataModel.VariantName = variantByName.SceneName;
			}
			string storedNameKeys = FENVIBEXPlayerPrefs.GetString("PREF_KEY_INVESTIGATORS", null);
			string investigatorIds = string.Empty;
			if (!string.IsNullOrEmpty(storedNameKeys))
			{
				string[] nameKeys = storedNameKeys.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (nameKeys != null)
				{
					for (int i = 0; i < nameKeys.Length; i++)
					{
						InvestigatorModel investigatorModel = MoMDBManager.DB.Investigators.FirstOrDefault(inv => inv != null && inv.Name.Key == nameKeys[i]);
						if (investigatorModel != null)
						{
							investigatorIds = investigatorIds + investigatorModel.Id + ",";
						}
					}
					// When no name matches, investigatorIds stays empty.
					investigatorIds = investigatorIds.TrimEnd(',');
				}
				gameDataModel.InvestigatorIds = investigatorIds;
			}
			WriteGameDataToDisk(gameDataModel, GameDataPath);
		}
	}

	/// <summary>
	/// One formatter, with its binder, is created on first use and shared by reading and writing.
	/// </summary>
	private static GameDataModel ReadGameDataFromDisk(string filepath)
	{
		if (s_binaryFormatter == null)
		{
			s_binaryFormatter = new BinaryFormatter { Binder = new GameDataModelBinder() };
		}
		using (FileStream fileStream = File.OpenRead(filepath))
		{
			return (GameDataModel)s_binaryFormatter.Deserialize(fileStream);
		}
	}

	private static void WriteGameDataToDisk(GameDataModel data, string filepath)
	{
		if (s_binaryFormatter == null)
		{
			s_binaryFormatter = new BinaryFormatter { Binder = new GameDataModelBinder() };
		}
		using (FileStream fileStream = new FileStream(GameDataPath, FileMode.Create, FileAccess.Write, FileShare.None))
		{
			s_binaryFormatter.Serialize(fileStream, data);
		}
	}

	/// <summary>
	/// Resolves only GameDataModel's full type name and throws a SerializationException for any
	/// other type named in the stream.
	/// </summary>
	private sealed class GameDataModelBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(GameDataModel).FullName)
			{
				return typeof(GameDataModel);
			}
			throw new SerializationException("Unexpected type in saved game data: " + typeName);
		}
	}

	public delegate void IntVarChangedDelegate(int newValue);
}
