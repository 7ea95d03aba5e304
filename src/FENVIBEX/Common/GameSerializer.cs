using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;
#if !UNITY_PS3 && !UNITY_METRO
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
#endif

using HutongGames.PlayMaker;

namespace FENVIBEX.Common
{
	public abstract class GameSerializer : SingletonBehaviour<GameSerializer>
	{
		[Serializable]
		protected class SerializedGame
		{
			public Dictionary<string, SavedFsm[]> FSMSaveData;
			public Dictionary<string, SavedNode> NodeSaveData;
			public Dictionary<string, SavedTile> TileSaveData;
			public SavedFsm GlobalVariables;
			public object GameSpecificData;

			public SerializedGame()
			{
				FSMSaveData = new Dictionary<string, SavedFsm[]>();
				NodeSaveData = new Dictionary<string, SavedNode>();
				TileSaveData = new Dictionary<string, SavedTile>();
				GlobalVariables = new SavedFsm();
				GameSpecificData = null;
			}
		};

		public static string kSavedGameDirectory;
		protected static string kFilePath;
		private static bool s_isLoading = false;

		[Obsolete("DO NOT USE")]
		private const string INTERNAL_DATA_PATH = "/data/data/com.example.mom/files";

		#region Save Data

#if UNITY_PS3 || UNITY_METRO
		private static object s_binaryFormatter;
#else
		private static IFormatter s_binaryFormatter;
#endif
		protected static Dictionary<GameObject, FsmSerializer> s_dictFsmSerializers;
		protected static Dictionary<GameObject, NodeSerializer> s_dictNodeSerializers;
		protected static Dictionary<GameObject, TileSerializer> s_dictTileSerializers;
		private static SerializedGame s_serializedGame;
		private static object s_lockObject = new object();
		#endregion

		protected abstract object ImplGameSpecificSave();
		protected abstract void ImplGameSpecificLoad(object gameSpecificData);

		protected GameSerializer() {}

		protected static SerializedGame GetSerializedGame()
		{
			lock(s_lockObject)
			{
				return s_serializedGame;
			}
		}

		protected override void Initialize()
		{
			kSavedGameDirectory = FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/";
			kFilePath =  kSavedGameDirectory + "MoM_SaveGame";

			if(!Directory.Exists(kSavedGameDirectory))
			{
				Directory.CreateDirectory(kSavedGameDirectory);
			}

		#if UNITY_PS3 || UNITY_METRO
			s_binaryFormatter = new object();
		#else
			s_binaryFormatter = new BinaryFormatter();
		#endif
			s_serializedGame = new SerializedGame();
			s_dictFsmSerializers = new Dictionary<GameObject, FsmSerializer>(256);
			s_dictNodeSerializers = new Dictionary<GameObject, NodeSerializer>(256);
			s_dictTileSerializers = new Dictionary<GameObject, TileSerializer>(64);

			string oldFilePath = "/data/data/com.example.mom/files/SavedGame/MoM_SaveGame";
			if(string.Compare(kFilePath, oldFilePath, true) != 0) // Case-insensitive comparison of save filepaths
			{
				try
				{
					if(File.Exists(oldFilePath))
					{
						// Move the persistent save (old) to the new filepath
						Debug.Log("Old save detected!");
						Debug.Log("Copying " + oldFilePath + " to " + kFilePath);

						string oldLogFile = "/data/data/com.example.mom/files/SavedGame/Log";
						if(File.Exists(oldLogFile))
						{
							File.Copy(oldLogFile, MoM.MasterMessageCache.kFilePath, false);
							File.Delete(oldLogFile);
						}

						File.Copy(oldFilePath, kFilePath, false);
						File.Delete(oldFilePath);
					}
				}
				catch(Exception)
				{
					// Was most likely a push directly to the folders o'doom.
				}
			}
		}

		public static bool DoesSaveFileExist()
		{
			return File.Exists(kFilePath);
		}

		public static void DeleteSaveFile()
		{
			if(DoesSaveFileExist())
			{
				File.Delete(kFilePath);
			}
		}

		public static bool IsRegistered(FsmSerializer serializer)
		{
			if(serializer == null)
			{
				return false;
			}

			return s_dictFsmSerializers != null && s_dictFsmSerializers.ContainsKey(serializer.gameObject);
		}

		public static void RegisterFsm(FsmSerializer serializer)
		{
			if(serializer == null)
			{
				return;
			}

			if(s_dictFsmSerializers.ContainsKey(serializer.gameObject))
			{
				DebugBehaviour.LogError("Trying to add duplicate of serializer on " + serializer.FullObjectName);
				return;
			}

			s_dictFsmSerializers.Add(serializer.gameObject, serializer);
		}

		public static void UnregisterFsm(FsmSerializer serializer)
		{
			if(!s_dictFsmSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictFsmSerializers.Remove(serializer.gameObject);
		}

		public static bool IsRegistered(NodeSerializer serializer)
		{
			if(serializer == null)
			{
				return false;
			}

			return s_dictNodeSerializers != null && s_dictNodeSerializers.ContainsKey(serializer.gameObject);
		}

		public static void RegisterNode(NodeSerializer serializer)
		{
			if(s_dictNodeSerializers == null)
			{
				return;
			}

			if(serializer == null)
			{
				return;
			}

			if(s_dictNodeSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictNodeSerializers.Add(serializer.gameObject, serializer);
		}
		public static void UnregisterNode(NodeSerializer serializer)
		{
			if(serializer == null)
			{
				return;
			}

			if(!s_dictNodeSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictNodeSerializers.Remove(serializer.gameObject);
		}

		public static void RegisterTile(TileSerializer serializer)
		{
			if(serializer == null)
			{
				return;
			}

			if(s_dictTileSerializers.ContainsKey(serializer.gameObject))
			{
				DebugBehaviour.LogError("Trying to add duplicate of serializer on " + serializer.FullObjectName);
				return;
			}

			s_dictTileSerializers.Add(serializer.gameObject, serializer);
		}

		public static void UnregisterTile(TileSerializer serializer)
		{
			if(!s_dictTileSerializers.ContainsKey(serializer.gameObject))
			{
				return;
			}

			s_dictTileSerializers.Remove(serializer.gameObject);
		}

		public static void Reset()
		{
			if(s_dictFsmSerializers != null)
			{
				s_dictFsmSerializers.Clear();
			}

			if(s_dictNodeSerializers != null)
			{
				s_dictNodeSerializers.Clear();
			}

			if(s_dictTileSerializers != null)
			{
				s_dictTileSerializers.Clear();
			}
		}

		public static void Save()
		{
			if(s_isLoading)
			{
				return;
			}

			GameSerializer serializerInstance = s_instance as GameSerializer;
			if(serializerInstance != null)
			{
				lock(s_lockObject)
				{
					serializerInstance.StartCoroutine(serializerInstance.CoroutineImplSaveGame(kFilePath));
				}
			}
		}

		public static void Load()
		{
			if(s_isLoading)
			{
				return;
			}

			GameSerializer serializerInstance = s_instance as GameSerializer;
			if(serializerInstance != null)
			{
				s_isLoading = true;
				lock(s_lockObject)
				{
					serializerInstance.StartCoroutine(serializerInstance.CoroutineImplLoadGame());
				}
			}
		}

		private IEnumerator CoroutineImplSaveGame(string filePath)
		{
			return CoroutineImplSaveGame(filePath, null);
		}

		private IEnumerator CoroutineImplSaveGame(string filePath, string debugFilePath)
		{
			SerializedGame gameToSave = GetSerializedGame();

			if(gameToSave == null)
			{
				DebugBehaviour.LogError("No saved data");
				yield break;
			}

			gameToSave.FSMSaveData.Clear();
			foreach(KeyValuePair<GameObject, FsmSerializer> pair in s_dictFsmSerializers)
			{
				gameToSave.FSMSaveData[pair.Value.FullObjectName] = pair.Value.Save();
			}

			gameToSave.NodeSaveData.Clear();
			foreach(KeyValuePair<GameObject, NodeSerializer> pair in s_dictNodeSerializers)
			{
				gameToSave.NodeSaveData[pair.Value.FullObjectName] = pair.Value.Save();
			}

			gameToSave.TileSaveData.Clear();
			foreach(KeyValuePair<GameObject, TileSerializer> pair in s_dictTileSerializers)
			{
				gameToSave.TileSaveData[pair.Value.FullObjectName] = pair.Value.Save();
			}

			if(FsmVariables.GlobalVariables.BoolVariables != null)
			{
				if(gameToSave.GlobalVariables.BoolVars == null
				|| s_serializedGame.GlobalVariables.BoolVars.Length != FsmVariables.GlobalVariables.BoolVariables.Length)
				{
					// Force a reset on the BoolVars when the lengths don't match. This can happen if globals are added
					// after a saved game has been created.
					gameToSave.GlobalVariables.BoolVars = new SavedFsmBool[FsmVariables.GlobalVariables.BoolVariables.Length];
				}

				for(int i = 0; i < FsmVariables.GlobalVariables.BoolVariables.Length; ++i)
				{
					if(gameToSave.GlobalVariables.BoolVars[i] == null)
					{
						gameToSave.GlobalVariables.BoolVars[i] = new SavedFsmBool();
					}

					gameToSave.GlobalVariables.BoolVars[i].Name = FsmVariables.GlobalVariables.BoolVariables[i].Name;
					gameToSave.GlobalVariables.BoolVars[i].Value = FsmVariables.GlobalVariables.BoolVariables[i].Value;
				}
			}

			if(FsmVariables.GlobalVariables.IntVariables != null)
			{
				if(gameToSave.GlobalVariables.IntVars == null
				|| s_serializedGame.GlobalVariables.IntVars.Length != FsmVariables.GlobalVariables.IntVariables.Length)
				{
					// Force a reset on the IntVars when the lengths don't match. This can happen if globals are added
					// after a saved game has been created.
					gameToSave.GlobalVariables.IntVars = new SavedFsmInt[FsmVariables.GlobalVariables.IntVariables.Length];
				}

				for(int i = 0; i < FsmVariables.GlobalVariables.IntVariables.Length; ++i)
				{
					if(gameToSave.GlobalVariables.IntVars[i] == null)
					{
						gameToSave.GlobalVariables.IntVars[i] = new SavedFsmInt();
					}

					gameToSave.GlobalVariables.IntVars[i].Name = FsmVariables.GlobalVariables.IntVariables[i].Name;
					gameToSave.GlobalVariables.IntVars[i].Value = FsmVariables.GlobalVariables.IntVariables[i].Value;
				}
			}

			if(FsmVariables.GlobalVariables.StringVariables != null)
			{
				if(gameToSave.GlobalVariables.StringVars == null
				|| s_serializedGame.GlobalVariables.StringVars.Length != FsmVariables.GlobalVariables.StringVariables.Length)
				{
					// Force a reset on the StringVars when the lengths don't match. This can happen if globals are added
					// after a saved game has been created.
					gameToSave.GlobalVariables.StringVars = new SavedFsmString[FsmVariables.GlobalVariables.StringVariables.Length];
				}

				for(int i = 0; i < FsmVariables.GlobalVariables.StringVariables.Length; ++i)
				{
					if(gameToSave.GlobalVariables.StringVars[i] == null)
					{
						gameToSave.GlobalVariables.StringVars[i] = new SavedFsmString();
					}

					gameToSave.GlobalVariables.StringVars[i].Name = FsmVariables.GlobalVariables.StringVariables[i].Name;
					gameToSave.GlobalVariables.StringVars[i].Value = FsmVariables.GlobalVariables.StringVariables[i].Value;
				}
			}

			gameToSave.GameSpecificData = ImplGameSpecificSave();

			MoM.MasterMessageCache.FlushLogStream();

			using(FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
			{
#if !UNITY_PS3 && !UNITY_METRO
				s_binaryFormatter.Serialize(file, s_serializedGame);
#endif
			}

			yield return null;
		}

		private static void Thread_WriteToDisk(System.Object data)
		{
			if(data != null)
			{
				string filePath = data.ToString();

				lock(s_lockObject)
				{
					try
					{
						using(FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
						{
#if !UNITY_PS3 && !UNITY_METRO
							s_binaryFormatter.Serialize(file, s_serializedGame);
#endif
						}
					}
					catch(Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		private IEnumerator CoroutineImplLoadGame()
		{
			if(s_serializedGame == null)
			{
				DebugBehaviour.LogError("No saved data");
			}

			// Clear existing highlights, this will only be an issue if there are leftover higlights from the start screen
			// or the game options menu.
			HighlightPool.ClearHighlights();

			ImplGameSpecificPreload();

			yield return null;

			s_serializedGame = new SerializedGame();
			SerializedGame loadedGame = null;

			try
			{
				using(FileStream file = File.OpenRead(kFilePath))
				{
#if !UNITY_PS3 && !UNITY_METRO
					loadedGame = (SerializedGame)s_binaryFormatter.Deserialize(file);
#endif
				}
			}
			catch(Exception e)
			{
				// A missing or unreadable save ends the load; later saves and loads still run.
				Debug.LogException(e);
				s_isLoading = false;
				yield break;
			}

			yield return null;

			MoM.MasterMessageCache.Load(MoM.MasterMessageCache.kFilePath);

			yield return null;

			GameObject sceneObject = null;
			foreach(KeyValuePair<string, SavedNode> pair in loadedGame.NodeSaveData)
			{
				sceneObject = FindGameObject(pair.Key, pair.Value);
				if(sceneObject != null && s_dictNodeSerializers.ContainsKey(sceneObject))
				{
					s_dictNodeSerializers[sceneObject] = sceneObject.GetComponent<NodeSerializer>();
					s_dictNodeSerializers[sceneObject].Load(pair.Value);
					s_serializedGame.NodeSaveData.Add(FENVIBEXTools.GetFullName(sceneObject), pair.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unable to find object: " + pair.Key);
				}
			}

			yield return null;

			foreach(KeyValuePair<string, SavedFsm[]> pair in loadedGame.FSMSaveData)
			{
				sceneObject = FindGameObject(pair.Key, pair.Value);
				if(sceneObject != null && s_dictFsmSerializers.ContainsKey(sceneObject))
				{
					s_dictFsmSerializers[sceneObject].Load(pair.Value);
					s_serializedGame.FSMSaveData.Add(FENVIBEXTools.GetFullName(sceneObject), pair.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unable to find object: " + pair.Key);
				}
			}

			foreach(KeyValuePair<string, SavedTile> pair in loadedGame.TileSaveData)
			{
				sceneObject = FindGameObject(pair.Key, pair.Value);
				if(sceneObject != null && s_dictTileSerializers.ContainsKey(sceneObject))
				{
					s_dictTileSerializers[sceneObject].Load(pair.Value);
					s_serializedGame.TileSaveData.Add(FENVIBEXTools.GetFullName(sceneObject), pair.Value);
				}
				else
				{
					DebugBehaviour.LogError("Unabled to find object " + pair.Key);
				}
			}

			s_serializedGame.GlobalVariables = loadedGame.GlobalVariables;
			if(loadedGame.GlobalVariables.BoolVars != null)
			{
				foreach(SavedFsmBool v in loadedGame.GlobalVariables.BoolVars)
				{
					FsmBool gVar = FsmVariables.GlobalVariables.FindFsmBool(v.Name);
					if(gVar != null)
					{
						gVar.Value = v.Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global bool variable: " + v.Name);
					}
				}
			}

			if(loadedGame.GlobalVariables.IntVars != null)
			{
				foreach(SavedFsmInt v in loadedGame.GlobalVariables.IntVars)
				{
					FsmInt gVar = FsmVariables.GlobalVariables.FindFsmInt(v.Name);
					if(gVar != null)
					{
						gVar.Value = v.Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global int variable: " + v.Name);
					}
				}
			}

			if(loadedGame.GlobalVariables.StringVars != null)
			{
				foreach(SavedFsmString v in loadedGame.GlobalVariables.StringVars)
				{
					FsmString gVar = FsmVariables.GlobalVariables.FindFsmString(v.Name);
					if(gVar != null)
					{
						gVar.Value = v.Value;
					}
					else
					{
						PrintGlobalsLoadError("Unable to find global string variable: " + v.Name);
					}
				}
			}

			yield return null;

			ImplGameSpecificLoad(loadedGame.GameSpecificData);

			foreach(KeyValuePair<string, SavedFsm[]> pair in s_serializedGame.FSMSaveData)
			{
				sceneObject = FindGameObject(pair.Key, pair.Value);
				if(sceneObject != null)
				{
					s_dictFsmSerializers[sceneObject].StartFSMs(); // Only restart FSMs that were saved
				}
			}

			yield return null;

			MoM.MasterMessageCache.OpenLogStream(MoM.MasterMessageCache.kFilePath, true);

			MoM.MoM_MenuViewManager<MoM.MoM_NodeMonster>.IsLocked = false;
			MoM.MoM_MenuViewManager<MoM.MoM_NodeItem>.IsLocked = false;

			CameraController.ConstrainToBounds(true);

			s_isLoading = false;
		}

		protected virtual GameObject FindGameObject(string name, object objectSpecificData)
		{
			return GameObject.Find(name);
		}

		protected virtual void ImplGameSpecificPreload()
		{
		}

		private static void PrintGlobalsLoadError(string errorMessage)
		{
			DebugBehaviour.LogError("Globals Load Error: " + errorMessage);
		}
	}
}
