/*
 * Checks that FsmSerializer carries a PlayMakerFSM's active state and variables across destroying
 * and rebuilding its object. FsmFromTemplate writes the FSM as a JSON template asset, loads it
 * back through Resources and attaches it to an object. Door builds an object with that FSM plus an
 * FsmSerializer. The test changes one door, saves it, destroys it, builds a fresh door and loads
 * the saved data into it.
 */
using System;
using System.IO;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

// FSMs as the game's scenes hold them: built from template assets, saved and restored.
public class FsmTests
{
	// Writes a template asset under the output's Resources/Tests and puts it on a new object's PlayMakerFSM.
	static PlayMakerFSM FsmFromTemplate(string name, string fsmJson, GameObject go = null)
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Tests");
		Directory.CreateDirectory(folder);
		// The file written here and the "Tests/" + name load path below must name the same asset.
		// If they differ, the template is null and the assert fails.
		File.WriteAllText(Path.Combine(folder, name + ".asset"), "{ \"fsm\": " + fsmJson + " }");
		FsmTemplate template = Resources.Load<FsmTemplate>("Tests/" + name);
		Assert.NotNull(template);
		PlayMakerFSM fsm = (go ?? new GameObject(name)).AddComponent<PlayMakerFSM>();
		fsm.SetFsmTemplate(template);
		return fsm;
	}

	/// <summary>
	/// Door starts in Shut, and NEXT swaps Shut and Open in both directions. The test later saves
	/// the values 3, false and "ajar", which differ from these defaults, so a successful restore is
	/// visible.
	/// </summary>
	const string kDoor = @"{ ""name"": ""Door"", ""startState"": ""Shut"",
		""variables"": { ""intVariables"": [ { ""name"": ""Knocks"", ""value"": 0 } ], ""boolVariables"": [ { ""name"": ""Locked"", ""value"": true } ],
			""stringVariables"": [ { ""name"": ""Note"", ""value"": """" } ] },
		""states"": [ { ""name"": ""Shut"", ""transitions"": [ { ""fsmEvent"": { ""name"": ""NEXT"" }, ""toState"": ""Open"" } ] },
			{ ""name"": ""Open"", ""transitions"": [ { ""fsmEvent"": { ""name"": ""NEXT"" }, ""toState"": ""Shut"" } ] } ] }";

	static FsmSerializer Door(string name)
	{
		GameObject go = new GameObject(name);
		FsmFromTemplate("Door", kDoor, go);
		FsmSerializer serializer = go.AddComponent<FsmSerializer>();
		// Two frames run before the serializer is returned. The rebuilt door is expected to
		// already stand in its start state, Shut, before any data is loaded into it.
		Host.RunFrames(2);
		return serializer;
	}

	[Fact]
	public void FsmSerializerSavesTheActiveStateAndVariablesAndRestartsThereOnLoad()
	{
		Fresh.Engine();
		new GameObject("Serializer").AddComponent<MoM_GameSerializer>();
		FsmSerializer saved = Door("Door");
		// Adding the FsmSerializer component alone must register it with the game serializer
		// created just above.
		Assert.True(GameSerializer.IsRegistered(saved));
		PlayMakerFSM fsm = saved.GetPlayMakerFsm("Door");
		fsm.SendEvent("NEXT");
		fsm.FsmVariables.GetFsmInt("Knocks").Value = 3;
		fsm.FsmVariables.GetFsmBool("Locked").Value = false;
		fsm.FsmVariables.FindFsmString("Note").Value = "ajar";
		SavedFsm[] data = saved.Save();
		UnityEngine.Object.Destroy(saved.gameObject);

		FsmSerializer loaded = Door("Door");
		PlayMakerFSM restored = loaded.GetPlayMakerFsm("Door");
		Assert.Equal("Shut", restored.ActiveStateName);
		// Load comes first and StartFSMs second. The state is read only after both and must be
		// Open, the state the door was in when saved.
		loaded.Load(data);
		loaded.StartFSMs();
		Assert.Equal("Open", restored.ActiveStateName);
		Assert.Equal(3, restored.FsmVariables.GetFsmInt("Knocks").Value);
		Assert.False(restored.FsmVariables.GetFsmBool("Locked").Value);
		Assert.Equal("ajar", restored.FsmVariables.FindFsmString("Note").Value);
		// NEXT from the restored Open must still lead to Shut, so transitions keep working after a
		// restore.
		restored.SendEvent("NEXT");
		Assert.Equal("Shut", restored.ActiveStateName);
		Assert.Empty(Host.Exceptions);
	}
}
