/*
 * Base for components that save one GameObject's state. It caches the object's full hierarchy
 * name, which is used as the save key, and unregisters from GameSerializer when the object is
 * destroyed.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public abstract class SerializerBase : MonoBehaviour
	{
		protected string _fullNamePath;

		public string FullObjectName
		{
			get
			{
				// Computed on first use, since registration can read the name before a subclass's
				// Start sets the field.
				if(string.IsNullOrEmpty(_fullNamePath))
				{
					_fullNamePath = FENVIBEXTools.GetFullName(gameObject);
				}
				return _fullNamePath;
			}
		}

		private void OnDestroy()
		{
			Unregister();
		}

		public virtual void Unregister(){}

		protected void PrintLoadError(string errorMessage)
		{
			if(this.gameObject != null)
			{
				DebugBehaviour.LogError("Load Error: " + gameObject + ": " + errorMessage);
			}
			else
			{
				DebugBehaviour.LogError("Load Error: " + errorMessage);
			}
		}

		protected void PrintSaveError(string errorMessage)
		{
			if(this.gameObject != null)
			{
				DebugBehaviour.LogError("Save Error: " + gameObject + ": " + errorMessage);
			}
			else
			{
				DebugBehaviour.LogError("Save Error: " + errorMessage);
			}
		}

		protected void PrintLoadWarning(string errorMessage)
		{
		}

		protected void PrintSaveWarning(string errorMessage)
		{
		}
	}
}
