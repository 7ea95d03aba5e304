/*
 * A model holding an optional runtime sprite and FSM template; UnloadAssets releases each one only
 * when it is present and reports itself loaded.
 */
using UnityEngine;
using System;

[Serializable]
public class FeatureModel : ModelBase
{
	public	RuntimeSprite		Image;

	[SerializeField]
	private RuntimeFsmTemplate	_startFromTemplate;

	public RuntimeFsmTemplate StartFromTemplate {
		get { return _startFromTemplate; }
	}

	public void UnloadAssets ()
	{
		if ( Image != null && Image.IsLoaded ) {
			Image.Unload();
		}

		if ( _startFromTemplate != null && _startFromTemplate.IsLoaded ) {
			_startFromTemplate.Unload ();
		}
	}

}
