using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Builds the paged scroll view of products for one product line, placing DisplayNumPerPage
	/// products on each UITable page.
	/// </summary>
	public class CollectionProductDisplay : MonoBehaviour
	{
		public CollectionProductMenu ProductMenu;
		public ProductLine Line;
		public GameObject ProductPrefab;
		public UIGrid PageGrid;

		public UIButton ButtonBack;
		public UIButton ButtonNext;
		public PageIndicator ProductPageIndicator;
		public UITable ProductPagePrefab;

		public UIScrollView ProductScrollView;
		// The center on child component to use to snap to pages
		public UICenterOnChild ProductCenter;

		public int DisplayNumPerPage = 8;
		private List<GameObject> _scrollViewChildren;
		private int _currentIndex;

		private List<CollectionProduct> CollectionProducts;
		private IEnumerable<ProductModel> _productModels;

		void Start()
		{
			// Start runs after Awake, so OnCenter is already subscribed when the pages are built.
			_productModels = MoMDBManager.DB.GetProductsByLine(Line);
			CollectionProducts = new List<CollectionProduct>();

			DisplayMoMProducts();
		}

		void Awake()
		{
			// Removing the handler before adding it keeps it from being attached twice.
			ProductCenter.onCenter -= OnCenter;
			ProductCenter.onCenter += OnCenter;
		}

		void OnDestroy()
		{
			ProductCenter.onCenter -= OnCenter;

			foreach (CollectionProduct product in CollectionProducts) {
				// Detaches ProductMenu.Show so destroyed tiles do not keep the menu subscribed.
				product.DisplayInfo -= ProductMenu.Show;
			}
		}

		public void OnCenter(GameObject obj)
		{
			// IndexOf returns -1 for an object that is not a page; PagePrev then does nothing, and
			// PageNext goes to the first page.
			_currentIndex = _scrollViewChildren.IndexOf(obj);
			ProductPageIndicator.UpdatePageHighlight(_currentIndex);
		}

		public void PageNext()
		{
			if (_currentIndex < _scrollViewChildren.Count - 1) {
				AudioController.PlaySound(SoundID.UI_Button1);
				ProductCenter.CenterOn(_scrollViewChildren[_currentIndex + 1].transform);
			}
		}

		public void PagePrev()
		{
			if (_currentIndex > 0) {
				AudioController.PlaySound(SoundID.UI_Button1);
				ProductCenter.CenterOn(_scrollViewChildren[_currentIndex - 1].transform);
			}
		}

		public void DisplayMoMProducts()
		{
			// Make sure that the list of child objects are clear
			_scrollViewChildren = new List<GameObject>();
			// Page UITable object
			UITable listPage = null;
			bool createNewPage = false;

			int i = 0;
			// Loop through products that should be shown
			foreach (ProductModel product in _productModels) {
				// Create a new page if necessary
				if (listPage == null || createNewPage) {
					// Reposition the list page if it was the empty one at the end
					if (listPage != null) {
						listPage.Reposition();
					}
					// Instantiate the new page
					UITable newPage = Instantiate(ProductPagePrefab);
					PageGrid.AddChild(newPage.transform);
					_scrollViewChildren.Add(newPage.gameObject);
					newPage.transform.localScale = Vector3.one;

					// Store this new page in local
					listPage = newPage;
					// Reset the local variables for creating new pages
					createNewPage = false;
					i = 0;
				}
				// Check if we should create a new page or not
				if (i >= DisplayNumPerPage - 1)
					createNewPage = true;
				// Increment the local variable to track if we should create a new page
				i++;
				// Create a new product button on the page.
				GameObject productButton = NGUITools.AddChild(listPage.gameObject, ProductPrefab);
				CollectionProduct collectionButton = productButton.GetComponent<CollectionProduct>();
				if (collectionButton == null) {
					// Stops building if the prefab has no CollectionProduct, so the last page is
					// not repositioned and the page indicator is not initialized.
					return;
				}
				// Store the product buttons
				CollectionProducts.Add(collectionButton);

				// Setup the data for the product.
				collectionButton.DisplayInfo += ProductMenu.Show;
				collectionButton.SetupProduct(product);
				// Set the name of the game object; for debugging
				collectionButton.gameObject.name = "CollectionProduct_" + product.ProductName;
			}
			// Finally, reposition the last page (a line with no products has none)
			if (listPage != null) {
				listPage.Reposition();
			}

			// Reset the scroll view position
			ProductScrollView.ResetPosition();

			// Initialize the page indicator
			ProductPageIndicator.Initialize(_scrollViewChildren.Count);
		}
	}
}
