using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Scripts related for when the game version is read. The version
	/// is read from a text asset file named _version in the Resources
	/// folder in the form of "[version]#[build]", where the version and
	/// the build version (internal) are separated by a '#' character.
	/// 
	/// This scripts should be updated when the build occurs by copying
	/// the version from the Resources/_version file to MAIN/_Versions/MovementsofMagic/Android and then to the AndroidManifests.xml file
	/// found in Android/ folder.
	/// 
	/// To have the version included in UI elements, find a UILabel that is
	/// meant to display the version and add the UIVersion component to it.
	/// </summary>
	public static class Version {	
		#region Private Members
		/// <summary>
		/// String version (with extra tags after the actual version numbers	unused) of the version as read from the version file.
		/// </summary>
		private static string _version = null;
		
		/// <summary>
		/// String of the build version as read from the version file.
		/// </summary>
		private static string _build = null;
		
		/// <summary>
		/// The combined text of the version and the build in the form of [version](build).
		/// Example: v1.02.02(20)
		/// </summary>
		private static string _versionApp = null;
		
		/// <summary>
		/// File name for the text asset containing the version.
		/// </summary>
		private const string kFileName = "_version";
		#endregion
		
		#region Public Members
		/// <summary>
		/// Returns the raw version string as read from the resource file.
		/// String version (with extra tags after the actual version numbers	unused) of the version as read from the version file.
		/// </summary>
		public static string RawVersion { get {
				// The file is re-read whenever the cached value is empty, so a file with an empty
				// version part is read on every access.
				if(string.IsNullOrEmpty(_version))
				{
					ReadVersion();
				}
				
				return _version; 
			} 
		}
		
		/// <summary>
		/// Returns the combined version with the build number of the app.
		/// The combined text of the version and the build in the form of [version](build).
		/// Example: v1.02.02(20)
		/// </summary>
		public static string AppVersion { get {
				if(string.IsNullOrEmpty(_versionApp))
				{
					ReadVersion();
				}
				
				return _versionApp; 
			} 
		}
		
		/// <summary>
		/// Returns the internal build number of the app.
		/// String of the build version as read from the version file.
		/// </summary>
		public static string BuildNumber { get {
				if(string.IsNullOrEmpty(_build))
				{
					ReadVersion();
				}
				
				return _build; 
			} 
		}
		
		/// <summary>
		/// Read the version file and split it into the version and build numbers.
		/// Should be done as soon as the game loads for the first time to be ready
		/// when requesting the version from anywhere else.
		/// </summary>
		public static void ReadVersion()
		{
			TextAsset ta = Resources.Load<TextAsset>(kFileName);
			// When the asset is missing, _version becomes "err" and _build and _versionApp stay
			// null, so AppVersion and BuildNumber return null.
			if(ta == null)
			{
				_version = "err";
				return;
			}
			
			string[] split = ta.text.Split('#');
			// The text must contain exactly one '#'; otherwise the fields keep their earlier
			// values but _versionApp is still rebuilt.
			if(split != null && split.Length == 2)
			{
				_version = split[0].Trim();
				_build = split[1].Trim();
			}
            // For example "1.02.02#20" gives "v1.02.02(20)".
            _versionApp = string.Concat("v", _version, "(", _build, ")");

			// The text asset is unloaded once it has been parsed, since only the cached strings
			// are used afterwards.
			Resources.UnloadAsset(ta);
		}
		#endregion
	}
}
