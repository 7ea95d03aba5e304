/*
 * Drives one product tile in a collection grid. SetupProduct stores the model, loads its icon from
 * Resources, sets a title made of the product name plus a localized label keyed by product code,
 * and shows either the owned or the not-owned graphics. OnEnable reapplies the title and icon
 * whenever the tile is re-enabled after a model has been set. A tap raises DisplayInfo with this
 * tile so a listener can open its details, and OnDestroy unloads the loaded texture.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class CollectionProduct : MonoBehaviour
	{
		public GameObject OwnedGraphics;
		public GameObject NotOwnedGraphics;
		public PageIndicator ProductPageIndicator;

		public UITexture ProductImage;
		public UILabel ProductTitle;

		public delegate void DisplayInfoDelegate(CollectionProduct collectionProduct);
		public event DisplayInfoDelegate DisplayInfo;

		private ProductModel _model;
		private Texture _imageProduct;

		public ProductModel Model {
			get { return _model; }
		}

		public bool HasProduct {
			// Reads the stored model directly, so it is only usable after SetupProduct has stored
			// a model.
			get { return _model.Owned; }
		}

		private void OnDestroy()
		{
			if (_imageProduct != null) {
				Resources.UnloadAsset(_imageProduct);
			}
		}

		private void OnEnable()
		{
			RefreshName();
		}

		public void ProductTapped()
		{
			DisplayInfo(this);
		}

		public void UpdateVisuals()
		{
			// Exactly one of the two graphics objects stays active. The details panel calls this
			// again after it changes ownership.
			if (_model.Owned) {
				OwnedGraphics.SetActive(true);
				NotOwnedGraphics.SetActive(false);
			} else {
				OwnedGraphics.SetActive(false);
				NotOwnedGraphics.SetActive(true);
			}
		}

		public void SetupProduct(ProductModel model)
		{
			// Store in local for ease of querying
			_model = model;

			// Loading the product's icon for the collection product
			_imageProduct = Resources.Load<Texture>(_model.ImagePath);
			ProductImage.mainTexture = _imageProduct;

			// For items "Shadows Of Carcosa (Both)"
			string categoryName = _model.ProductName;
			// For a product named "A" whose code localizes to "B", the title becomes "A (B)".
			categoryName += " (" + Localization.Get("ICON_PRODUCT_" + _model.ProductCode) + ")";
			ProductTitle.text = categoryName;

			UpdateVisuals();
		}

		public void RefreshName()
		{
			// OnEnable can run before SetupProduct has supplied a model, so nothing is touched
			// until one exists.
			if (_model != null) {
				// For items "Shadows Of Carcosa (Both)"
				string categoryName = _model.ProductName;
				categoryName += " (" + Localization.Get("ICON_PRODUCT_" + _model.ProductCode) + ")";
				ProductTitle.text = categoryName;

				// Loading the product's icon for the collection product
				_imageProduct = Resources.Load<Texture>(_model.ImagePath);
				ProductImage.mainTexture = _imageProduct;
			}
		}
	}
}
