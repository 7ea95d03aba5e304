// Stand-in for PlayMaker's FsmTemplateControl (HutongGames.PlayMaker): a template to run plus variable overrides for it.
using System;

namespace HutongGames.PlayMaker
{
	// JSON: { "fsmTemplate": "<Resources path>", "fsmVarOverrides": [ { "variableName": "Count",
	//         "value": { "$type": "HutongGames.PlayMaker.FsmInt", "value": 2 } } ] }
	// (the override's value may itself be { "$type": ..., "useVariable": true, "name": "<variable of the running FSM>" }).
	[Serializable]
	public class FsmTemplateControl
	{
		public FsmTemplate fsmTemplate;
		public FsmVarOverride[] fsmVarOverrides = new FsmVarOverride[0];

		// Reads the current values of the overrides (from the variables they point to).
		public void UpdateValues()
		{
			if (fsmVarOverrides == null)
			{
				return;
			}
			foreach (FsmVarOverride o in fsmVarOverrides)
			{
				if (o != null)
				{
					o.UpdateValue();
				}
			}
		}

		// Writes the values read by UpdateValues into the template FSM's variables of those names.
		public void ApplyOverrides(Fsm fsm)
		{
			if (fsmVarOverrides == null || fsm == null)
			{
				return;
			}
			foreach (FsmVarOverride o in fsmVarOverrides)
			{
				if (o != null)
				{
					o.Apply(fsm);
				}
			}
		}
	}

	[Serializable]
	public class FsmVarOverride
	{
		public string variableName;
		public NamedVariable value;

		[NonSerialized]
		private object _current;
		[NonSerialized]
		private bool _hasValue;

		internal void UpdateValue()
		{
			_hasValue = value != null;
			_current = value != null ? value.RawValue : null;
		}

		internal void Apply(Fsm fsm)
		{
			if (!_hasValue || string.IsNullOrEmpty(variableName))
			{
				return;
			}
			NamedVariable target = fsm.Variables.GetVariable(variableName);
			if (target == null)
			{
				UnityEngine.Debug.LogWarning(string.Format("PlayMaker: {0}: no variable named {1} to override", fsm.Name, variableName));
				return;
			}
			target.RawValue = _current;
		}
	}
}
