// Stand-in for PlayMaker's editor attributes (HutongGames.PlayMaker): metadata only; the FSM reads back UIHint.
using System;

namespace HutongGames.PlayMaker
{
	public enum ActionCategory
	{
		GameObject
	}

	public enum UIHint
	{
		None,
		Variable,
		FsmEvent
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		/// <summary>
		/// These constructors keep none of their arguments; only UIHintAttribute stores its value.
		/// PlayMaker's attributes store theirs for its editor to read.
		/// </summary>
		public ActionCategoryAttribute(string category)
		{
		}

		public ActionCategoryAttribute(ActionCategory category)
		{
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string text)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class UIHintAttribute : Attribute
	{
		public UIHintAttribute(UIHint hint)
		{
			Hint = hint;
		}

		public UIHint Hint { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class CheckForComponentAttribute : Attribute
	{
		public CheckForComponentAttribute(Type type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class NoteAttribute : Attribute
	{
		public NoteAttribute(string text)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class ActionSectionAttribute : Attribute
	{
		public ActionSectionAttribute(string section)
		{
		}
	}
}
