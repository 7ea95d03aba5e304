// Stand-in for PlayMaker's FsmVariables (HutongGames.PlayMaker): an FSM's (or the global) variables by type and name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmVariables
	{
		public FsmInt[] intVariables = new FsmInt[0];
		public FsmBool[] boolVariables = new FsmBool[0];
		public FsmString[] stringVariables = new FsmString[0];
		public FsmGameObject[] gameObjectVariables = new FsmGameObject[0];
		public FsmObject[] objectVariables = new FsmObject[0];

		// The one global set (the PlayMakerGlobals asset's variables).
		public static FsmVariables GlobalVariables
		{
			get { return PlayMakerGlobals.Instance.Variables; }
		}

		public FsmInt[] IntVariables
		{
			get { return intVariables; }
		}

		public FsmBool[] BoolVariables
		{
			get { return boolVariables; }
		}

		public FsmString[] StringVariables
		{
			get { return stringVariables; }
		}

		public FsmInt FindFsmInt(string name) { return Find(intVariables, name); }
		public FsmBool FindFsmBool(string name) { return Find(boolVariables, name); }
		public FsmString FindFsmString(string name) { return Find(stringVariables, name); }
		public FsmGameObject FindFsmGameObject(string name) { return Find(gameObjectVariables, name); }
		public FsmObject FindFsmObject(string name) { return Find(objectVariables, name); }

		// Like Find, but a missing variable gives a new, unattached one of that name (and a warning).
		public FsmInt GetFsmInt(string name)
		{
			return Find(intVariables, name) ?? Missing(new FsmInt { name = name });
		}

		public FsmBool GetFsmBool(string name)
		{
			return Find(boolVariables, name) ?? Missing(new FsmBool { name = name });
		}

		// Any variable of that name, whatever its type.
		public NamedVariable GetVariable(string name)
		{
			foreach (NamedVariable v in GetAllVariables())
			{
				if (v.Name == name)
				{
					return v;
				}
			}
			return null;
		}

		public IEnumerable<NamedVariable> GetAllVariables()
		{
			foreach (NamedVariable[] set in new NamedVariable[][] { intVariables, boolVariables, stringVariables, gameObjectVariables, objectVariables })
			{
				if (set == null)
				{
					continue;
				}
				foreach (NamedVariable v in set)
				{
					if (v != null)
					{
						yield return v;
					}
				}
			}
		}

		// Variables of a set stand for themselves: a copy of one binds back to the set by name.
		internal void MarkAsVariables()
		{
			foreach (NamedVariable v in GetAllVariables())
			{
				v.UseVariable = !string.IsNullOrEmpty(v.Name);
			}
		}

		// The variable of the same name and type as the given field, or null.
		internal NamedVariable FindLike(NamedVariable field)
		{
			if (field is FsmInt) return FindFsmInt(field.Name);
			if (field is FsmBool) return FindFsmBool(field.Name);
			if (field is FsmString) return FindFsmString(field.Name);
			if (field is FsmGameObject) return FindFsmGameObject(field.Name);
			if (field is FsmObject) return FindFsmObject(field.Name);
			return null;
		}

		private static T Find<T>(T[] set, string name) where T : NamedVariable
		{
			if (set == null || name == null)
			{
				return null;
			}
			for (int i = 0; i < set.Length; i++)
			{
				if (set[i] != null && set[i].Name == name)
				{
					return set[i];
				}
			}
			return null;
		}

		private static T Missing<T>(T v) where T : NamedVariable
		{
			UnityEngine.Debug.LogWarning("PlayMaker: no variable named " + v.Name);
			return v;
		}
	}
}
