// Stand-in for PlayMaker's editor attributes (HutongGames.PlayMaker): metadata only, kept for reflection.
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
		public ActionCategoryAttribute(string category)
		{
			Category = category;
		}

		public ActionCategoryAttribute(ActionCategory category)
		{
			Category = category.ToString();
		}

		public string Category { get; private set; }
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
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
			Type = type;
		}

		public Type Type { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class NoteAttribute : Attribute
	{
		public NoteAttribute(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class ActionSectionAttribute : Attribute
	{
		public ActionSectionAttribute(string section)
		{
			Section = section;
		}

		public string Section { get; private set; }
	}
}
