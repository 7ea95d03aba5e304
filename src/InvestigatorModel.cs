/*
 * An investigator model with a localized name, a gender and two kinds of starting items: specific
 * item models and random item descriptions. Instances sort by localized name. Portrait and icon
 * textures are loaded from Resources, either synchronously or asynchronously, through paths built
 * from the asset name.
 */
using UnityEngine;
using System;

[Serializable]
public class InvestigatorModel : ModelBase, IComparable
{
	public LocalizationPacket	Name;
	public InvestigatorGender 	Gender;

	[SerializeField]
	private ItemModel[]			_specificStartingItems;

	[SerializeField]
	private InitialItemRandom[]	_randomStartingItems;


	public ItemModel[] SpecificStartingItems {
		get { return _specificStartingItems; }
	}

	public InitialItemRandom[] RandomStartingItems {
		get { return _randomStartingItems; }
	}

	public int CompareTo(object obj)
	{
		// Returning 1 places a null argument before this investigator; a non-investigator argument
		// throws.
		if (obj == null) return 1;
		InvestigatorModel otherInvestigator = obj as InvestigatorModel;

		if (otherInvestigator != null)
			return Localization.Get(Name.Key).CompareTo(Localization.Get(otherInvestigator.Name.Key));
		else
			throw new ArgumentException("Argument is not an Investigator Model cannot compare.");
	}

	public string ImagePath {
		get {
			// For an asset named "A", this yields "Textures/Investigators/OvalPortraits/Oval_A".
			return "Textures/Investigators/OvalPortraits/Oval_" + name; // name here is the unity scriptable object name not the visual name
		}
	}	

	public string IconPath {
		get {
			return "Textures/Investigators/CirclePortraits/Circle_" + name; // name here is the unity scriptable object name not the visual name
		}
	}	

	public Texture2D LoadImage ()
	{
		return Resources.Load<Texture2D>(ImagePath);
	}

	public ResourceRequest LoadImageAsync ()
	{
		return Resources.LoadAsync<Texture2D>(ImagePath);
	}

	public Sprite LoadIcon ()
	{
		return Resources.Load<Sprite>(IconPath);
	}

	public ResourceRequest LoadIconAsync ()
	{
		return Resources.LoadAsync<Sprite>(IconPath);
	}

}
