/*
 * One card in the starting items grid. Initialize copies the item's name key, type and sprite,
 * then fills in the label, image and frame. ShowItem makes the image visible and plays the scale
 * tween.
 */
using UnityEngine;
using System;
using FENVIBEX.Common;

public class StartingItem : MonoBehaviour
{
	public UILabel			LabelTitle;
	public UISprite			LabelFrame;
	public UI2DSprite		ItemImage;
	public TweenScale		MyTweenScale;

	private string			_name;
	private Sprite			_image;
	private ItemType		_itemType;


	public void Initialize(ItemModel item) 
	{
		_name = item.Name.Key;
		_itemType = item.Type;
		_image = item.Image.Asset;

		SetupItem();
	}


	public void ShowItem()
	{
		ItemImage.alpha = 1;
		MyTweenScale.PlayForward();
	}


	private void SetupItem(){
		LabelTitle.text = _name;
		// The frame sprite name is the item type followed by "Title", so a frame sprite must exist
		// for each type.
		ItemImage.sprite2D = _image;

		// set item image Background based on the itemtype
		LabelFrame.spriteName = _itemType + "Title";
	}
	
}//class
