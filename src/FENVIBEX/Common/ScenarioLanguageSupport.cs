using System;
using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// The language codes a scenario ships text and narration in; loaded from the "localization/languages"
	/// bundle as SCENARIO_<id>_LANGUAGE_SUPPORT.
	/// </summary>
	[Serializable]
	public class ScenarioLanguageSupport : ScriptableObject
	{
		public string[] TextLanguagesSupported;
		public string[] AudioLanguagesSupported;
	}
}
