using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENVIBEX.Common
{
	/// <summary>
	/// This is built into each scene, but it gets spawned into DontDestroy once, and the other ones are 
	/// killed off. This is toally a bootstraping and debugging component, but also serves as a general
	/// location to seed things which all of our games will use (like localization.)
	/// </summary>
	public class PersistantGameObject : SingletonBehaviour<PersistantGameObject>
	{
		private static PersistantGameObject s_instance 	= null;
		public static PersistantGameObject Instance
		{
			get { return s_instance; }
		}

		private IAPManager _iapManager = null;
		public IAPManager IAPManager
		{
			get { return _iapManager; }
		}

		// Ugh... this needs to be in the prefab, not in the DontDestroy object.
		public MoMDatabase DBReference;
		
		#region Unity Callbacks

		protected override void Initialize()
		{
			DontDestroyOnLoad(gameObject);

			// Lets seed the RNG and have a random session seed.
			int baseRand = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
			UnityEngine.Random.seed = baseRand;
			
			// Keep the device from dimming/sleeping.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			_loadedLocalizationFiles = new List<string>(32);
			
			// Set the language to one of our known value now.
			String gameLanguageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");
			// Stored codes longer than two characters, such as "en-US", are replaced with "en" and
			// written back. Codes of two characters or fewer pass through unchanged.
			if(gameLanguageCode != null && gameLanguageCode.Length > 2)
			{
				gameLanguageCode = "en";
			}

			// This handles an install with a potentially unsupported language code
			FENVIBEXPlayerPrefs.SetString("PREF_LANGUAGE", gameLanguageCode);
			
			// Instance stays null until Initialize has finished.
			s_instance = this;
		}

		protected override void Shutdown()
		{
			// Shutdown also destroys the whole persistent GameObject, including the IAPManager
			// attached to it.
			Destroy(this.gameObject);
			base.Shutdown();
		}

	    private void Start()
		{
            StartCoroutine(CoroutineStart());
		}

        private IEnumerator CoroutineStart()
        {
            yield return StartCoroutine(CoroutineAndroidCheckResourceFiles());

            var assetLoader = GetComponent<MoM_AssetLoader>();
            if (assetLoader != null)
            {
                // The manifest is first requested from the server. If it isn't ready within 10
                // seconds, CoroutineConfirmAssetBundleInitialization re-initializes from the
                // install manifest.
                yield return StartCoroutine(assetLoader.CoroutineInitialize(false, Version.RawVersion));
                yield return StartCoroutine(CoroutineConfirmAssetBundleInitialization());
                yield return StartCoroutine(CoroutineLoadLocalization());
            }

            // This must run before the language support load and the IAP setup, since both read
            // MoMDBManager.DB.
            MoMDBManager.Initialize(DBReference);

            if (assetLoader != null)
            {
                yield return StartCoroutine(CoroutineLoadLanguageSupport());
            }

            // Perform any upgrades needed to save data once per session
            GameData.UpgradeSaveData();
            // Handle any background downloading stuff here (probably not needed like this but for good form...)
            var gameLanguageCode = "en";
            if (assetLoader != null)
            {
                // force the default font to come in 
                yield return StartCoroutine(assetLoader.CoroutineCacheAssetBundle("textures/logomad20/en", true));
                gameLanguageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");
                MoM_AssetLoader.StartBackgroundDownloading(
                    MoM_AssetLoader.GetAllLanguageSpecificAssetBundleNames(gameLanguageCode),
                    gameLanguageCode == "en");
            }
            // Without an asset loader, the language stays "en" whatever the stored preference is.
            Localization.language = MenuOptions.GetNGUILanguageForCode(gameLanguageCode);

            yield return null;
            // Reuses an IAPManager already on this object instead of adding a second one.
            _iapManager = NGUITools.AddMissingComponent<IAPManager>(gameObject);
            var iapSKUs = MoMDBManager.DB.GetIAPSKUs();
            _iapManager.Initialize(iapSKUs);

            // Only the copy started in the "Start" scene moves on to the title screen. Startup in
            // any other scene stays where it is.
            if(SceneManager.GetActiveScene().name == "Start")
            {
                SceneManager.LoadScene("TitleScreen");
            }
        }

        private IEnumerator CoroutineConfirmAssetBundleInitialization()
        {
            float startTime = Time.realtimeSinceStartup;
            bool timedOut = false;
            
            // We do not know the status of the bundle manifest until this is complete.
            while (!AssetBundleManager.IsInitialized)
            {
                // Real time is used, so the 10 second limit holds even when Time.timeScale is
                // changed.
                if (Time.realtimeSinceStartup - startTime > 10.0f)
                {
                    timedOut = true;
				    break;                    
                }
                yield return null;
            }

            // A timeout here is not an error. Startup always continues, using the install manifest
            // instead.
            if (timedOut)
            {
                Debug.LogWarning("Unable to communicate with AssetBundle server, falling back to install manifest...");
                var assetLoader = GetComponent<MoM_AssetLoader>();
                if (assetLoader != null)
                {
                    yield return StartCoroutine(assetLoader.CoroutineInitialize(true, Version.RawVersion));
                }
            }
        }

        private IEnumerator CoroutineLoadLocalization()
        {
            // Start downloading language-independent localization
            MoM_AssetLoader.StartBackgroundDownloading(MoM_AssetLoader.GetAllLocalizationAssetBundleNames(), false);

            // Wait until this isn't busy (or we time out)
            float startTime = Time.realtimeSinceStartup;
            while (AssetBundleManager.IsBusy)
            {
                if (Time.realtimeSinceStartup - startTime > 10.0f)
                {
                    break;
                }
                yield return null;
            }
            // Load the English version first
            var gameLanguageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");

            // English is always loaded first. The stored language is loaded afterwards only when
            // it differs, so "en" loads a single file.
            yield return StartCoroutine(CoroutineLoadMainLocalization("en", false));
            if (gameLanguageCode != "en")
            {
                yield return StartCoroutine(CoroutineLoadMainLocalization(gameLanguageCode, true));
            }

            GC.Collect();
        }

		private IEnumerator CoroutineLoadLanguageSupport()
		{
            // Start downloading language-independent localization
            MoM_AssetLoader.StartBackgroundDownloading(new[] { "localization/languages" }, false);

            // Wait until this isn't busy (or we time out)
            float startTime = Time.realtimeSinceStartup;
            var didTimeout = false;
            while (AssetBundleManager.IsBusy)
            {
                if (Time.realtimeSinceStartup - startTime > 5.0f)
                {
                    didTimeout = true;
                    break;
                }
                yield return null;
            }

		    // After a timeout, the scenarios keep whatever language support values they already
		    // had.
		    if (!didTimeout)
		    {
                IEnumerable<Scenario> allScenarios =  MoMDBManager.DB.GetAvailableScenarios(false);

		        if (allScenarios != null)
		        {
                    foreach (Scenario scenario in allScenarios)
		            {
                        var assetName = string.Format("SCENARIO_{0}_LANGUAGE_SUPPORT", scenario.Id);
                        var op = AssetBundleManager.LoadAssetAsync("localization/languages", assetName, typeof(ScenarioLanguageSupport));
                        // Scenarios with no load operation, or with no matching asset, are left
                        // unchanged.
                        if (op != null)
                        {
                            yield return op;
                            ScenarioLanguageSupport langSupport = op.GetAsset<ScenarioLanguageSupport>();
                            if(langSupport != null)
                            {
                                scenario.TextLanguagesSupported = langSupport.TextLanguagesSupported;
                                scenario.AudioLanguagesSupported = langSupport.AudioLanguagesSupported;
                            }
                        }
		            }
		        }
		    }
		}

        private IEnumerator CoroutineAndroidCheckResourceFiles()
        {
            // The short delay lets the first frame render before the Android checks begin.
            yield return new WaitForSeconds(0.1f);
            if (!GooglePlayDownloader.RunningOnAndroid()) yield break;

            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            Debug.Log("Checking expansion file path: " + expPath);

            if (string.IsNullOrEmpty(expPath)) yield break;

            // Each yield before the OBB lookup gives the UI a frame to update.
            yield return null; // gives the busy indicator the chance to go up
            var obbFilePath = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("OBB file path: " + obbFilePath);

            yield return null;
            if (obbFilePath == null)
            {
                Debug.Log("Fetching OBB...");
                yield return null;
            }

            var delayDownload = new WaitForSeconds(1);
            // This retries every second with no time limit. Startup does not continue until the
            // main OBB path is found.
            while (obbFilePath == null)
            {
                GooglePlayDownloader.FetchOBB();
                yield return delayDownload; // Gives us a chance to do a little download without ripping too hard on the soles of battery.
                obbFilePath = GooglePlayDownloader.GetMainOBBPath(expPath);
            }

            Debug.Log("OBB FilePath: " + obbFilePath);
            Debug.Log("Validating resources...");

            yield return new WaitForSeconds(0.5f);
            // get reference to some asset object and see if we can get it.
            ResourceRequest request = Resources.LoadAsync<TextAsset>("_version");
            yield return request;

            TextAsset versionFile = request.asset as TextAsset;
            // A missing "_version" resource is only logged. The startup coroutine carries on
            // regardless.
            if (versionFile == null)
            {
                Debug.Log("Unable to load resources");
                yield break;
            }

            Debug.Log("Resources validated!");
        }

	    private List<String> _loadedLocalizationFiles;

        /// <summary>
        /// Load EXCEL->CSV localization files.
        /// </summary>
        public IEnumerator CoroutineLoadMainLocalization(String languageCode, bool merge)
        {
            // Load a localization file.
            String assetName = String.Format("Localization_{0}",languageCode);
            
            // Don't load them twice. 
            if (_loadedLocalizationFiles.Contains(assetName))
            {
                yield break;
            }
            
            TextAsset locFile = null;

            var abRequest = AssetBundleManager.LoadAssetAsync("localization/main", assetName, typeof(TextAsset));
            yield return abRequest;

            locFile = abRequest != null ? abRequest.GetAsset<TextAsset>() : null;
            if (locFile != null)
            {
                Localization.LoadCSV(locFile, merge);
                _loadedLocalizationFiles.AddUniqueItem(assetName); // Only load once. Localization garbles them without.
            }
            // Free up the asset bundle
            AssetBundles.AssetBundleManager.UnloadAssetBundle("localization/main");

            yield return null;
            GC.Collect();
            yield return null;
        }

        /// <summary>
        /// NOTE: Scenario localization is the old name, these files should just be treated as normal localization files because we've moved away from the 
        /// place where we keyed off scenario indices and moved to per-game bundles instead.
        /// </summary>
        /// <returns>The scenario localization.</returns>
        public IEnumerator CoroutineLoadScenarioLocalization(String fileName, String languageCode)
        {
            // Load a localization file.
            var assetBundleName = String.Format("localization/" + fileName.Substring(fileName.LastIndexOf("_") + 1).ToLower());  // Load off of scenario name here.
            String assetName = String.Format("{0}_{1}",fileName, languageCode);

            // Don't load them twice.
            if (_loadedLocalizationFiles.Contains(assetName))
            {
                yield break;
            }

            var request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));
            yield return request;
            var scenarioTextAsset = request != null ? request.GetAsset<TextAsset>() : null;

            if (scenarioTextAsset != null)
            {
                Localization.LoadCSV(scenarioTextAsset, true);
                _loadedLocalizationFiles.AddUniqueItem(assetName); // Only load once. Localization garbles them without.
            }
            // Free up the asset bundle
            AssetBundles.AssetBundleManager.UnloadAssetBundle(assetBundleName);
            
            yield return null;
            GC.Collect();
            yield return null;
        }

		public void ContollerSetTextSize(String fontSize) {
			GameObject uiRoot = GameObject.FindWithTag("UIRoot");			
			// The call does nothing when no UIRoot-tagged object or MoM_UIController is present.
			if (uiRoot == null) {
				return;
			}
			
			MoM.MoM_UIController uiController = uiRoot.GetComponent<MoM.MoM_UIController>();			
			if (uiController == null) {
				return;
			}

			uiController.SetMessageFontSize(fontSize);			
		}

		#endregion
	}
}
