using System;

/// <summary>
/// One playable layout of a scenario: the scene to load and the products it needs besides the base game.
/// </summary>
[Serializable]
public class ScenarioVariant
{
	public string name;
	public string SceneName;
	public ProductModel[] RequiredAdditionalProducts;

	/// <summary>
	/// The popup list shows variants by this text.
	/// </summary>
	public override string ToString()
	{
		return name;
	}
}
