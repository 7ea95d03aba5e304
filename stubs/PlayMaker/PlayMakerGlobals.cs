// Stand-in for PlayMaker's PlayMakerGlobals asset (global namespace): the global variables, from Resources/PlayMakerGlobals.asset.
//
// JSON: { "variables": { "intVariables": [ { "name": "Round", "value": 0 } ], "boolVariables": [ { "name": "IsHorrorStep", "value": false } ],
//         "stringVariables": [ { "name": "Text", "value": "" } ] }, "events": [ "NEXT" ] }
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerGlobals : ScriptableObject
{
	public const string ResourcePath = "PlayMakerGlobals";

	private static PlayMakerGlobals s_instance;

	public FsmVariables variables = new FsmVariables();

	// Global event names (registered when the asset loads).
	public string[] events = new string[0];

	// The loaded asset (a fresh one after the engine's Resources cache is cleared), or an empty set without one.
	public static PlayMakerGlobals Instance
	{
		get
		{
			PlayMakerGlobals loaded = Resources.Load<PlayMakerGlobals>(ResourcePath);
			if (loaded != null && !ReferenceEquals(loaded, s_instance))
			{
				s_instance = loaded;
				s_instance.Prepare();
			}
			else if (loaded == null && ReferenceEquals(s_instance, null))
			{
				s_instance = ScriptableObject.CreateInstance<PlayMakerGlobals>();
				s_instance.Prepare();
			}
			return s_instance;
		}
	}

	private void Prepare()
	{
		if (variables == null)
		{
			variables = new FsmVariables();
		}
		variables.MarkAsVariables();
		if (events != null)
		{
			foreach (string e in events)
			{
				FsmEvent.GetFsmEvent(e);
			}
		}
	}

	public FsmVariables Variables
	{
		get { return variables; }
	}
}
