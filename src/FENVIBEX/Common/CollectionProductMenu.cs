/*
 * Shows the detail panel for one product. Show takes the tapped tile, keeps the tile and its
 * model, loads the image, sets the toggle button and fills the scenario, investigator and monster
 * labels, then plays the fade-in tween. ToggleProduct switches ownership through
 * UserCollectionManager, refreshes both the tile and this panel, and saves at once. Hide saves
 * again and then, once the reverse tween has finished, clears the model and deactivates the panel.
 * The other methods read the fields that Show sets, so they depend on Show having run first.
 */
using UnityEngine;

namespace FENVIBEX.Common {
	public class CollectionProductMenu : MonoBehaviour {
		public UITexture ProductImage;
		public UILabel ProductTitle;
		public UISprite ColorStroke;

		public UILabel ButtonLabel;
		public UILabel VariantsLabel;
		public UITable ScenarioTable;
		public UILabel[] ScenarioLabels;
		public UILabel[] InvestigatorsLabels;
		public UILabel[] MonstersLabels;
		public UILabel MapTilesLabel;
		public GameObject StoreButton;

		public TweenAlpha TweenVisible;

		public Color EnabledColor;
		public Color DisabledColor;

		private CollectionProduct _curProduct;
		private ProductModel _curModel;
		private bool _canToggle;
		private Texture _imageProduct;

		public bool HasProduct {
			get { 
				return _curModel.Owned; 
			}
		}

		public void Show(CollectionProduct product)
		{
			AudioController.PlaySound(SoundID.UI_PaperSlideIn);
			gameObject.SetActive(true);
			_curProduct = product;
			_curModel = product.Model;
			// The toggle permission is captured once per Show. ToggleProduct returns without any
			// sound or change when the model does not allow toggling.
			_canToggle = _curModel.CanToggle;
			LoadProductModel(_curModel);
			UpdateVisuals(_curModel.Owned);
			UpdateText();
			FENVIBEXTools.ResetPlayForward(TweenVisible);
		}

		public void Hide()
		{
			StartCoroutine(CoroutineHide());

			UserCollectionManager.SaveUserCollection();
		}

		public void LoadProductModel(ProductModel model)
		{
			// Loading the product's icon for the collection product
			_imageProduct = Resources.Load<Texture>(model.ImagePath);
			ProductImage.mainTexture = _imageProduct;

			// The store button is hidden only for products of the first-edition line.
			StoreButton.SetActive(model.Line != ProductLine.MansionsOfMadness1stEd);
		}

		public void ToggleProduct()
		{
			if (!_canToggle) {
				return;
			}

			// Adding sets a quantity of 1, and removing goes through RemoveProduct. Both branches
			// are decided by HasProduct, which reads the current model.
			if (!HasProduct) {
				UserCollectionManager.SetProductQuantity(_curModel, 1);
			} else {
				UserCollectionManager.RemoveProduct(_curModel);
			}

			// Refreshes the grid tile that opened this panel as well as the panel's own button, so
			// both show the new state.
			_curProduct.UpdateVisuals();
			UpdateVisuals(_curModel.Owned);
			AudioController.PlaySound(SoundID.UI_Button1);

			UserCollectionManager.SaveUserCollection();
		}

		public void UpdateVisuals(bool owned)
		{
			if (owned) {
				ButtonLabel.text = Localization.Get("UI_ENABLED");
				ButtonLabel.color = EnabledColor;
				ColorStroke.color = EnabledColor;
			} else {
				ButtonLabel.text = Localization.Get("UI_DISABLED");
				ButtonLabel.color = DisabledColor;
				ColorStroke.color = DisabledColor;
			}
		}

		/// <summary>
		/// Every label is blanked or hidden first, so a product with fewer entries than the
		/// previously shown one leaves no stale text behind.
		/// </summary>
		public void UpdateText()
		{
			VariantsLabel.gameObject.SetActive(false);
			MapTilesLabel.text = _curModel.TileQuantity.ToString();
			ProductTitle.text = _curModel.ProductName;

			for (int i = 0; i < ScenarioLabels.Length; i++) {
				ScenarioLabels[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < InvestigatorsLabels.Length; i++) {
				InvestigatorsLabels[i].text = string.Empty;
			}

			for (int i = 0; i < MonstersLabels.Length; i++) {
				MonstersLabels[i].text = string.Empty;
			}

			// A product with no scenarios shows the variants label in place of the scenario list.
			if (_curModel.Scenarios.Length == 0) {
				VariantsLabel.gameObject.SetActive(true);
			}

			// Each fill loop stops at whichever runs out first, the model's list or the label
			// array. With 5 scenarios and 3 labels, only the first 3 scenarios appear.
			for (int i = 0; i < _curModel.Scenarios.Length && i < ScenarioLabels.Length; i++) {
				// A null label returns from the whole method, so the remaining lists and the table
				// reposition are skipped.
				if (ScenarioLabels[i] == null) {
					return;
				}
				ScenarioLabels[i].gameObject.SetActive(true);
				ScenarioLabels[i].text = Localization.Get(_curModel.Scenarios[i].Key);
			}

			for (int i = 0; i < _curModel.Investigators.Count && i < InvestigatorsLabels.Length; i++) {
				if (InvestigatorsLabels[i] == null) {
					return;
				}
				InvestigatorsLabels[i].text = Localization.Get(_curModel.Investigators[i].name);
			}

			for (int i = 0; i < _curModel.Monsters.Count && i < MonstersLabels.Length; i++) {
				if (MonstersLabels[i] == null) {
					return;
				}
				MonstersLabels[i].text = Localization.Get(_curModel.Monsters[i].monster.name);
			}

			// Asks the table to lay out again, since scenario labels were just shown or hidden.
			ScenarioTable.repositionNow = true;
		}

		public void OnWebstoreClicked()
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			Application.OpenURL(_curModel.StoreUrl);
		}

		System.Collections.IEnumerator CoroutineHide()
		{
			AudioController.PlaySound(SoundID.UI_PaperSlideOut);
			// Waits for the reverse tween itself, so the model is cleared and the panel
			// deactivated only after the fade-out ends.
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));

			_curModel = null;
			gameObject.SetActive(false);
		}
	}
}
