/*
 * Per-game state saved by GameData. Fields marked NonSerialized are rebuilt on load from
 * ScenarioId, VariantName and the comma-separated InvestigatorIds.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameDataModel
{
	public int Round = 1;

	public int TotalThreat;

	public int UnspentThreat;

	[NonSerialized]
	public Scenario GameScenario;

	[NonSerialized]
	public ScenarioVariant GameVariant;

	[NonSerialized]
	public List<InvestigatorModel> Investigators;

	public bool IsSavedGame;

	public bool IsDebugGame;

	public int ScenarioId;

	public string VariantName;

	public string InvestigatorIds;

	public string ClientVersion;
}
