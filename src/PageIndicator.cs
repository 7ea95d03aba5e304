using UnityEngine;
using FENVIBEX.Common;

public class PageIndicator : MonoBehaviour
{
    public enum PageIndicatorType
    {
        Pips,
        Text,
    }
	#region (Public) Data Members
    public PageIndicatorType IndicatorType = PageIndicatorType.Pips;
	public GameObject SpriteEmptyPrefab;
	
	public UISprite SpriteHighlight;
	
	//For Dynamically added widgets.
	public UITable IndicatorTable;

    public UILabel LabelPageIndicator;

	public UIButton[] PageArrows;

	[HideInInspector]
	public bool isRepositioned;
	#endregion
	
	#region (Private/Protected/Internal) Data Members
	//We want to place them in a new Table, as to not
	//modify the actual prefab. This will keep our number of
	//pips contained.
	private GameObject[] EmptyPageSprites;
	
	//We compare it to its values on update, to determine whether
	//to update positions.
	private int _curPageLength;
	#endregion
	
	#region Management Functions

    public void UpdatePageHighlight(int newPageNum)
    {
        if (IndicatorType == PageIndicatorType.Pips)
        {
            // Callers must keep newPageNum within the pip array; the null checks do not guard the
            // index.
            if (EmptyPageSprites != null
                && EmptyPageSprites[newPageNum] != null)
            {
                SpriteHighlight.transform.position = EmptyPageSprites[newPageNum].transform.position;
            }
        }
        else if (IndicatorType == PageIndicatorType.Text
            && LabelPageIndicator != null)
        {
            // Shown one-based, so page index 0 displays as 1 of the total.
            LabelPageIndicator.text = Localization.Format("UI_PAGE_INDICATOR", 
                ((1 + newPageNum).ToString()), _curPageLength.ToString());
        }

    }

    /// <summary>
    /// Sets up the page indicators on screen.
    /// </summary>
    /// <param name="numOfPages"></param>
	public void Initialize(int numOfPages)
	{
        if (IndicatorType == PageIndicatorType.Pips)
        {
            // With zero or one page the pips, highlight and arrows are hidden because there is
            // nothing to page through; the count is kept so a later count rebuilds the pips.
            if (numOfPages == 1 || numOfPages == 0)
            {
                DestroyPipIndicators();
                _curPageLength = numOfPages;
                TogglePageArrows(false);
                SpriteHighlight.alpha = 0;
                return;
            }
            else if (numOfPages == _curPageLength)
            {
                //It's already been set up before.
                this.UpdatePageHighlight(0);
                return;
            }

            // Old pips are destroyed before new ones are added so the table never holds both sets.
            DestroyPipIndicators();
            // Destroy is deferred until the end of the frame, so this reposition still runs over
            // the old children.
            IndicatorTable.Reposition();

            EmptyPageSprites = new GameObject[numOfPages];
            for (int i = 0; i < numOfPages; ++i)
            {
                GameObject nextEmptySprite = NGUITools.AddChild(IndicatorTable.gameObject, SpriteEmptyPrefab);
                EmptyPageSprites[i] = nextEmptySprite;
            }
        
            IndicatorTable.Reposition();
            SetIndicatorsVisible(true);
        }
        // Stored after the pips are built so the next call can detect an unchanged count, and so
        // the Text mode label shows the total.
        this._curPageLength = numOfPages;
        this.UpdatePageHighlight(0);
        TogglePageArrows(true);
	}
	#endregion
	
	#region (Private/Protected/Internal) Functions

    private void TogglePageArrows(bool toggle)
    {
        foreach (UIButton arrow in PageArrows)
        {
            if (arrow != null)
            {
                arrow.gameObject.SetActive(toggle);
            }
        }
    }

	private void DestroyPipIndicators()
	{
		if(EmptyPageSprites != null)
		{
			for(int i = 0;i < EmptyPageSprites.Length; i++)
			{
				// Entries are assumed non-null here, unlike in SetIndicatorsVisible.
				GameObject.Destroy(EmptyPageSprites[i].gameObject);
			}
			EmptyPageSprites = null;
		}
	}
	
	private void SetIndicatorsVisible(bool isVisible)
	{
		for(int i = 0;i <EmptyPageSprites.Length; i++)
		{
			if(EmptyPageSprites[i] != null)
			{
				SpriteHighlight.GetComponent<UISprite>().alpha = isVisible ? 1 : 0;
			}
		}
		
		SpriteHighlight.alpha = isVisible ? 1 : 0;
	}
	#endregion
}
