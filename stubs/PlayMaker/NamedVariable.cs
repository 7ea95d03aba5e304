// Stand-in for PlayMaker's variable types (HutongGames.PlayMaker): a value, or a reference by name to an FSM or global variable.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	// useVariable + name: the field stands for the FSM's (or the global) variable of that name, bound when the FSM starts.
	[Serializable]
	public abstract class NamedVariable
	{
		public bool useVariable;
		public string name;

		public string Name
		{
			get { return name; }
		}

		public bool UseVariable
		{
			get { return useVariable; }
			set { useVariable = value; }
		}

		// A variable-only field left empty.
		public bool IsNone
		{
			get { return useVariable && string.IsNullOrEmpty(name); }
		}

		public abstract object RawValue { get; set; }

		public override string ToString()
		{
			object v = RawValue;
			return v == null ? "" : v.ToString();
		}
	}

	[Serializable]
	public class FsmInt : NamedVariable
	{
		public int value;

		public FsmInt()
		{
		}

		public FsmInt(int value)
		{
			this.value = value;
		}

		public FsmInt(FsmInt source)
		{
			if (source != null)
			{
				name = source.name;
				useVariable = source.useVariable;
				value = source.value;
			}
		}

		public int Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
			set { this.value = value == null ? 0 : Convert.ToInt32(value); }
		}

		public static implicit operator FsmInt(int value)
		{
			return new FsmInt(value);
		}
	}

	[Serializable]
	public class FsmBool : NamedVariable
	{
		public bool value;

		public FsmBool()
		{
		}

		public FsmBool(bool value)
		{
			this.value = value;
		}

		public bool Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
			set { this.value = value != null && Convert.ToBoolean(value); }
		}

		public static implicit operator FsmBool(bool value)
		{
			return new FsmBool(value);
		}
	}

	/// <summary>
	/// Unlike PlayMaker's FsmString, this stub has no implicit conversion from string, so a string
	/// literal cannot be assigned to an FsmString field directly.
	/// </summary>
	[Serializable]
	public class FsmString : NamedVariable
	{
		public string value = "";

		public FsmString()
		{
		}

		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
			set { this.value = value == null ? null : value.ToString(); }
		}

	}

	[Serializable]
	public class FsmGameObject : NamedVariable
	{
		public GameObject value;

		public FsmGameObject()
		{
		}

		public FsmGameObject(GameObject value)
		{
			this.value = value;
		}

		public GameObject Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public override object RawValue
		{
			get { return value; }
			set { this.value = value as GameObject; }
		}

		public static implicit operator FsmGameObject(GameObject value)
		{
			return new FsmGameObject(value);
		}
	}

	[Serializable]
	public class FsmObject : NamedVariable
	{
		public UnityEngine.Object value;

		// Full name of the type the variable is meant to hold (informational).
		public string typeName;

		public FsmObject()
		{
		}

		public UnityEngine.Object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Only a setter here, while PlayMaker's FsmObject.ObjectType can also be read; the stored
		/// name is never checked against what Value receives.
		/// </summary>
		public Type ObjectType
		{
			set { typeName = value == null ? null : value.FullName; }
		}

		public override object RawValue
		{
			get { return value; }
			set { this.value = value as UnityEngine.Object; }
		}
	}

	public enum OwnerDefaultOption
	{
		UseOwner,
		SpecifyGameObject
	}

	// A GameObject field that defaults to the FSM's owner.
	[Serializable]
	public class FsmOwnerDefault
	{
		public OwnerDefaultOption ownerOption;
		public FsmGameObject gameObject;

		public OwnerDefaultOption OwnerOption
		{
			get { return ownerOption; }
		}

		public FsmGameObject GameObject
		{
			get { return gameObject; }
		}
	}
}
