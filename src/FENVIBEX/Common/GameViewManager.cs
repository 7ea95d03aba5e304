using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Base of the game screen's HUD: a subclass hooks its buttons up in Register while the HUD is
	/// enabled and lets go of them in Unregister.
	/// </summary>
	public class GameViewManager : SingletonBehaviour<GameViewManager>
	{
		private bool _isRegistered;

		private void OnEnable()
		{
			if (!_isRegistered)
			{
				_isRegistered = true;
				Register();
			}
		}

		private void OnDisable()
		{
			if (_isRegistered)
			{
				_isRegistered = false;
				Unregister();
			}
		}

		protected virtual void Register()
		{
		}

		protected virtual void Unregister()
		{
		}
	}
}
