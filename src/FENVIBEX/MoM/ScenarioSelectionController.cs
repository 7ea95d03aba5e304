/*
 * Drives the scenario selection screen: paging through available scenarios, showing the current
 * one's text, time, difficulty and art, and the purchase and unlock flow for IAP scenarios.
 * _scenarios and _currentIndex are the shared state. LoadScenario renders a scenario and sets
 * _currentIndex from its position in _scenarios, so UpdateScenarioOrder can swap in a reordered
 * list and keep the same scenario selected. Initialize runs on every OnEnable and removes each IAP
 * handler before adding it again. A finished purchase for the shown SKU plays an unlock animation
 * and then refreshes the purchase buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
	public class ScenarioSelectionController : MonoBehaviour
	{
		public RestorePurchaseDialog RestorePurchaseView;

		public UITweener[] Tweeners;
		public UILabel ScenarioTitle;
		public UILabel ScenarioDescription;
		public UILabel ScenarioTimeLength;
		public UISprite[] DifficultySprites;
		public TweenScale FrameScaleChange;
		public UILabel ExpansionIcon;
        public LabelClampHeight DescriptionClamp;
        public GameObject InputBlocker;
        public UIPanel VariantParent;
        public FENVIBEX_UIPopupList VariantSelection;
        public UILabel SelectedVariantLabel;
        public SetupViewController ViewController;
		public Animator PurchaseAnimation;
		public UISprite LockIcon;
		public TweenAlpha PurchaseButtonTween;
		public TweenAlpha ProductRequiredTween;
		public UILabel LabelRequired_1;
		public UITexture RequiredProductImage;
		
		/// <summary>
		/// Texture loaded from Resources for the required-product popup; CoroutineClosePopup
		/// releases it.
		/// </summary>
		private Texture _productImage;
		
		[SerializeField]
		private GameObject DLCProductRequired;
		[SerializeField]
		private GameObject DLCBanner;
		[SerializeField]
		private GameObject DLCPurchase;
		[SerializeField]
		private GameObject DLCRestorePurchases;
		[SerializeField]
		private UILabel LabelDLCPrice;
		
		private Scenario _curScenario;
		
		/// <summary>
		/// Shader property names: the intact mirror takes the art in _BGArt and the broken mirror
		/// in _MainTex; _Fade is set to 0.25 on the broken mirror in Initialize.
		/// </summary>
		private const string kScenarioMatProperty = "_BGArt";
		private const string kScenarioMatBrokenProperty = "_MainTex";
		private const string kScenarioMatPropertyFadeEffect = "_Fade";
		
		public MeshRenderer ScenarioMirror;
		public MeshRenderer ScenarioBrokenMirror;
		public PageIndicator ScenarioPageIndicator;

		/// <summary>
		/// Position of the shown scenario in _scenarios; LoadScenario sets it and PageNext and
		/// PagePrev wrap it.
		/// </summary>
		private int _currentIndex;
		
		private List<Scenario> _scenarios;

		[SerializeField]
		private UILabel LabelLanguageWarning;
		
		private void OnEnable()
		{
			Initialize();
		}
		
		/// <summary>
		/// Null before Initialize has filled _scenarios; otherwise the scenario at _currentIndex.
		/// </summary>
		public Scenario SelectedScenario
		{
			get { return _scenarios != null ? _scenarios[_currentIndex] : null; }
		}
		
		/// <summary>
		/// Removes the same three handlers Initialize adds, so the persistent IAPManager stops
		/// calling into this destroyed component.
		/// </summary>
		private void OnDestroy ()
		{
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= OnPurchaseCompleted;
			PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= RestorePurchaseView.RestoreSuccess;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed -= RestorePurchaseView.RestoreFailed;
		}
		
		public void Initialize ()
		{
			_scenarios = new List<Scenario> (MoMDBManager.DB.GetAvailableScenarios(false));
			
            // Removing before adding leaves exactly one subscription of each handler, however
            // often OnEnable runs.
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= OnPurchaseCompleted;
			PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished += OnPurchaseCompleted;

            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed -= RestorePurchaseView.RestoreFailed;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed += RestorePurchaseView.RestoreFailed;

			PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= RestorePurchaseView.RestoreSuccess;
			PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished += RestorePurchaseView.RestoreSuccess;

			ScenarioBrokenMirror.sharedMaterial.SetFloat (kScenarioMatPropertyFadeEffect, 0.25f);
			ScenarioPageIndicator.Initialize (_scenarios.Count);
			
			// Keeps the saved index valid if the list shrank; index 7 with 5 scenarios clamps to
			// 4. An empty list clamps to -1, so at least one scenario is needed here.
			_currentIndex = Mathf.Clamp (_currentIndex, 0, _scenarios.Count - 1);
			LoadScenario (_scenarios[_currentIndex]);
		}
		
		public void UpdateScenarioOrder (List<Scenario> newOrder)
		{
			if (newOrder != null)
			{
				_scenarios = newOrder;
			}
			
			ScenarioPageIndicator.UpdatePageHighlight (_currentIndex);
			// LoadScenario sets _currentIndex again from the scenario's place in the new list.
			LoadScenario (_scenarios[_scenarios.IndexOf(_curScenario)]);
			
			AudioController.PlaySound (SoundID.UI_Button2);
		}
		
		public void LoadScenario (Scenario scenario)
		{	
			_curScenario = scenario;

			FENVIBEXTools.ResetPlayForward (FrameScaleChange);
			
			// With a UILocalize, its key is replaced so the title follows later language changes;
			// without one, the text is set once.
			UILocalize loc = ScenarioTitle.GetComponent<UILocalize>();
			if (loc != null)
			{
				loc.key = scenario.Name.Key;
				loc.OnLocalize();
			}
			else
			{
				ScenarioTitle.text = Localization.Get (scenario.Name.Key);
			}
			
			loc = ScenarioDescription.GetComponent<UILocalize>();
			if (loc != null)
			{
				loc.key = scenario.Description.Key;
				loc.OnLocalize();
			}
			else
			{
				ScenarioDescription.text = Localization.Get (scenario.Description.Key);
			}
			
			ScenarioTimeLength.text = Localization.Format ("SETUP_TIME_ESTIMATE", scenario.MinDuration, scenario.MaxDuration);
			
			// Same five-pip rule as the mini view, but using alpha so hidden pips keep their
			// space.
			for (int i = 0; i < 5; i++)
			{
				if (scenario.DifficultyLevel > i)
				{
					DifficultySprites[i].alpha = 1.0f;
				}
				else
				{
					DifficultySprites[i].alpha = 0.0f;
				}
			}
			
			ExpansionIcon.text = Localization.Get (scenario.IconKey.Key);

            if (LabelLanguageWarning != null)
            {
                string prefLanguage = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", null);
                bool isSupported = scenario.IsLanguageTextSupported(prefLanguage);
                LabelLanguageWarning.gameObject.SetActive(!isSupported);
            }
            bool scenarioIsIap = scenario.IsIAP;
            string sku = scenario.GetSKU();
			// Scenarios that are not IAP count as purchased, so only IAP scenarios can show a
			// price.
			bool isPurchased = !scenarioIsIap || PersistantGameObject.Instance.IAPManager.HasPurchased(sku);
			ScenarioMirror.sharedMaterial.SetTexture(kScenarioMatProperty, scenario.Image.Asset);
			ScenarioBrokenMirror.sharedMaterial.SetTexture(kScenarioMatBrokenProperty, scenario.Image.Asset);
			
			bool productRequired = false;
			if (!scenario.IsAvailable())
			{
				productRequired = true;
			}
			
			// The broken mirror and lock icon show for an unpurchased IAP or an unavailable
			// scenario; the intact mirror shows only when the broken one is not active in the
			// hierarchy.
			ScenarioBrokenMirror.gameObject.SetActive(scenarioIsIap && !isPurchased || productRequired);
			ScenarioMirror.gameObject.SetActive(!ScenarioBrokenMirror.gameObject.activeInHierarchy);
            LockIcon.gameObject.SetActive(scenarioIsIap && !isPurchased || productRequired);
			
			UpdateContinueButton(sku, isPurchased, productRequired);

            if (DLCBanner != null)
            {
                DLCBanner.SetActive(scenarioIsIap);
            }

            if (DLCRestorePurchases != null)
            {
                DLCRestorePurchases.SetActive(PersistantGameObject.Instance.IAPManager.CanRestorePurchases());
            }

			// Derived from the list instead of being passed in, so callers need only the scenario.
			_currentIndex = _scenarios.IndexOf (scenario);
			ScenarioPageIndicator.UpdatePageHighlight (_currentIndex);
			
			// Clamp the number of lines in the description to keep the text area consistent.
			DescriptionClamp.ResizeHeight();
            
            // The variant popup is hidden on every scenario change; PopulateVariants fills it
            // separately.
            VariantParent.gameObject.SetActive(false);
		}

        public void OnPopupVariantChanged()
        {
            // data is the ScenarioVariant that PopulateVariants stored in itemData; the label
            // shows its string form.
            ViewController.SelectedVariant = (ScenarioVariant) VariantSelection.data;
            SelectedVariantLabel.text = VariantSelection.data + string.Empty;
        }

        public void PopulateVariants(Scenario scenario)
        {
            // Ensure we got a valid Scenario through.
            if (scenario == null)
            {
                DebugBehaviour.LogError("Null scenario selected");
                return;
            }

            // List for storing our variants objects.
            List<object> variantItemData = new List<object>();
            // List for storing our variants labels.
            List<string> variantItemRandomized = new List<string>();

            // Generate the "random" or default variant.
            ScenarioVariant defaultVariant = new ScenarioVariant();
            // This entry always sits at index 0, even when no real variant qualifies.
            defaultVariant.name = "Random Variant";

            variantItemData.Add(defaultVariant);
            variantItemRandomized.Add(defaultVariant.name);

            // Loop through all the variants and add them to our popup list.
            foreach (ScenarioVariant sv in scenario.Variants)
            {
                if (sv != null)
                {
                    // Need to make sure whether or not the variant required IAP or additional modules are owned by the player
                    // to be displayed on the Variant Popup List.
                    bool includeVariant = UserCollectionManager.IsAllOwned(sv.RequiredAdditionalProducts, true);
                    // Only variants whose RequiredAdditionalProducts are all owned, as judged by
                    // IsAllOwned with true, are offered.
                    if (includeVariant)
                    {
                        variantItemData.Add(sv);
                        variantItemRandomized.Add(sv.name);
                    }
                }
            }

            // Set our item data list first.
            VariantSelection.itemData = variantItemData;
            // itemData and items are parallel: entry i of each describes the same variant.
            VariantSelection.items = variantItemRandomized;
        }
		
		/// <summary>
		/// Slides in by reversing Tweeners, plays the sound after 0.3 seconds and finishes after
		/// 0.8 seconds.
		/// </summary>
		public IEnumerator CoroutineShow ()
		{
			gameObject.SetActive(true);
			
			foreach (UITweener tween in Tweeners)
			{
				tween.PlayReverse();
			}
			
			yield return new WaitForSeconds (0.3f);
			
			AudioController.PlaySound (SoundID.UI_UISlideIn);
			
			yield return new WaitForSeconds (0.5f);
		}
		
		public void PageNext ()
		{
			AudioController.PlaySound (SoundID.UI_Button1);
			// The current image is unloaded before moving on; an index past the end wraps, so with
			// 4 scenarios index 3 goes to 0.
			Scenario prevScenario = _scenarios[_currentIndex];
			prevScenario.Image.Unload();
			
			_currentIndex++;
			
			if (_currentIndex >= _scenarios.Count)
			{
				_currentIndex = 0;
			}
			LoadScenario (_scenarios[_currentIndex]);
		}
		
		public void PagePrev ()
		{
			AudioController.PlaySound (SoundID.UI_Button1);
			Scenario prevScenario = _scenarios[_currentIndex];
			prevScenario.Image.Unload();
			
			// Going back from index 0 wraps to the last scenario.
			_currentIndex--;
			
			if (_currentIndex < 0)
			{
				_currentIndex = _scenarios.Count - 1;
			}
			
			LoadScenario (_scenarios[_currentIndex]);
		}
		
		public IEnumerator CoroutineHide ()
		{
			foreach (UITweener tween in Tweeners)
			{
				tween.PlayForward();
			}
			
			AudioController.PlaySound (SoundID.UI_UISlideOut);
			
			// Waits for the slide-out before unloading the current art and deactivating.
			yield return new WaitForSeconds (1.0f);
			
			Scenario prevScenario = _scenarios[_currentIndex];
			prevScenario.Image.Unload();
			
			gameObject.SetActive (false);
		}
		
		public void OnPurchaseButtonClicked ()
		{
			if (SelectedScenario != null)
			{
				AudioController.PlaySound (SoundID.UI_Button2);
				
				// An unavailable scenario opens a popup naming the missing product instead of
				// buying. The product comes from the first variant's first required product, and
				// some product codes show another product's title and image through UI_PROD_REQ_2.
				if (!SelectedScenario.IsAvailable())
				{
					ProductModel product = SelectedScenario.Variants[0].RequiredAdditionalProducts[0];
					if (product != null)
					{
						string productTitle = Localization.Get (product._productName.Key);
						
						if (product.ProductCode == "MAD01")
						{
							ProductModel requiredProduct = MoMDBManager.DB.GetProductByCode ("MAD21");
							string requiredTitle = Localization.Get (requiredProduct._productName.Key);
							
							LabelRequired_1.text = Localization.Format ("UI_PROD_REQ_2", productTitle, requiredTitle);
							_productImage = Resources.Load<Texture> (requiredProduct.ImagePath);
						}
						else if (product.ProductCode == "MAD06" || product.ProductCode == "MAD09")
						{
							ProductModel requiredProduct = MoMDBManager.DB.GetProductByCode ("MAD22");
							string requiredTitle = Localization.Get (requiredProduct._productName.Key);
							
							LabelRequired_1.text = Localization.Format ("UI_PROD_REQ_2", productTitle, requiredTitle);
							_productImage = Resources.Load<Texture> (requiredProduct.ImagePath);
						}
						else
						{
							LabelRequired_1.text = Localization.Format ("UI_PROD_REQ_1", productTitle);
							_productImage = Resources.Load<Texture> (product.ImagePath);
						}
						
						ProductRequiredTween.gameObject.SetActive (true);
						RequiredProductImage.mainTexture = _productImage;
						StartCoroutine (CoroutineOpenPopup());
					}
					
					return;
				}

				// The purchase result comes back through the PurchaseProcessFinished and
				// PurchaseProcessFailed events.
				PersistantGameObject.Instance.IAPManager.PurchaseProduct (SelectedScenario.GetSKU());
			}
			else
			{
				DebugBehaviour.LogError ("Selected scenario is null");
			}
		}

		private IEnumerator CoroutineOpenPopup ()
		{
			// Input is blocked while the popup fades in.
			InputBlocker.SetActive(true);
			
			yield return StartCoroutine (FENVIBEXTools.CoroutinePlayForward (ProductRequiredTween));
			
			InputBlocker.SetActive(false);
		}

		public void CloseRequiredProductPopup ()
		{
			InputBlocker.SetActive(true);
			StartCoroutine(CoroutineClosePopup());
		}
		
		private IEnumerator CoroutineClosePopup ()
		{
			AudioController.PlaySound (SoundID.UI_Button2);
			// Waits 1 second for the reverse tween, then hides the popup and unloads its image.
			ProductRequiredTween.PlayReverse();
			yield return new WaitForSeconds(1f);

			ProductRequiredTween.gameObject.SetActive (false);
			InputBlocker.SetActive(false);
			
			if (_productImage != null)
			{
				Resources.UnloadAsset(_productImage);
			}
		}

		public void OnRestorePurchasesButtonClicked ()
		{
			PersistantGameObject.Instance.IAPManager.RestorePurchases();
			RestorePurchaseView.Show();
		}

        /// <summary>
        /// Subscribed to every finished purchase, restores included; it reacts only when the SKU
        /// matches the shown scenario.
        /// </summary>
        private void OnPurchaseCompleted(string sku)
		{
			if (SelectedScenario != null)
			{
				if (SelectedScenario.GetSKU() == sku)
				{
                    StartCoroutine (CoroutineDisplayPurchase (sku));
				}
			}
		}

		IEnumerator CoroutineDisplayPurchase (string sku)
		{
			// Shows the intact mirror and runs the unlock animation with input blocked. After 9
			// seconds the purchase button tween resets, and 1.7 seconds later the animator stops
			// and the buttons refresh as purchased.
			ScenarioMirror.gameObject.SetActive(true);

			AudioController.PlaySound (SoundID.UI_PurchaseDLC);
			InputBlocker.SetActive(true);
			
			PurchaseAnimation.enabled = true;
			
			yield return new WaitForSeconds(9f);
			
			FENVIBEXTools.ResetPlayForward (PurchaseButtonTween);
			
			yield return new WaitForSeconds(1.7f);
			PurchaseAnimation.enabled = false;

			UpdateContinueButton (sku, true, false);

            InputBlocker.SetActive(false);
		}
		
		/// <summary>
		/// Only acts when DLCPurchase and LabelDLCPrice are set. Turns all DLC purchase UI off,
		/// then shows the required-product notice if productRequired and the price if there is an
		/// SKU not yet purchased; either case sets PurchaseButtonTween to 1. An available scenario
		/// with an empty SKU shows nothing.
		/// </summary>
		private void UpdateContinueButton (string sku, bool isPurchased, bool productRequired)
        {
			if (DLCPurchase != null && LabelDLCPrice != null)
			{	
				DLCPurchase.SetActive(false);
				LabelDLCPrice.gameObject.SetActive(false);
				DLCProductRequired.SetActive(false);

				if (productRequired)
				{
					DLCPurchase.SetActive(true);
					DLCProductRequired.SetActive(true);
					PurchaseButtonTween.value = 1;
				}
				
				if (!string.IsNullOrEmpty(sku) && !isPurchased)
				{
					DLCPurchase.SetActive(true);
					LabelDLCPrice.gameObject.SetActive(true);
					PurchaseButtonTween.value = 1;
					
					LabelDLCPrice.text = PersistantGameObject.Instance.IAPManager.GetPriceString(sku);
				}
			}
		}
	}
}
