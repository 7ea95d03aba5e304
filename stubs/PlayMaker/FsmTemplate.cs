// Stand-in for PlayMaker's FsmTemplate (global namespace): a reusable FSM stored as an asset.
//
// A template is a Resources asset `<path>.asset`, JSON of the serialized fields (engine stand-in's rules):
//   { "fsm": Fsm }
// Fsm:        { "name": "...", "startState": "<state name>", "states": [FsmState...],
//               "globalTransitions": [FsmTransition...], "variables": FsmVariables, "restartOnEnable": false }
// FsmState:   { "name": "...", "actions": [ { "$type": "<full action type name>", <action's public fields>, "enabled": true }... ],
//               "transitions": [FsmTransition...] }
// FsmTransition: { "fsmEvent": { "name": "NEXT" }, "toState": "<state name>" }   (FINISHED = all actions finished)
// FsmVariables:  { "intVariables": [{ "name": "Count", "value": 0 }], "boolVariables": [...], "stringVariables": [...],
//                  "gameObjectVariables": [{ "name": "Go" }], "objectVariables": [{ "name": "Obj" }] }
// An action field of a variable type is a value, { "value": 3 }, or a reference to the FSM's (or the global)
// variable of that name, { "useVariable": true, "name": "Count" }. An absent field is an empty variable.
// Example:
//   { "fsm": { "name": "Demo", "startState": "Idle",
//     "variables": { "intVariables": [ { "name": "Count", "value": 0 } ] },
//     "states": [
//       { "name": "Idle", "transitions": [ { "fsmEvent": { "name": "GO" }, "toState": "Done" } ] },
//       { "name": "Done", "actions": [ { "$type": "FENVIBEX.MoM.Actions.SpendThreat", "value": { "value": 1 } } ] } ] } }
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public class FsmTemplate : ScriptableObject
{
	public string category;
	public Fsm fsm = new Fsm();
}
