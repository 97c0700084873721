/*
 * Shows one starting-item card. Initialize copies the item's name key, type and image asset, then
 * fills the label, the image and a frame sprite named from the type plus "Title". ShowItem makes
 * the image fully opaque and plays the scale tween forward.
 */
using UnityEngine;

public class StartingItem : MonoBehaviour
{
  public UILabel LabelTitle;
  public UISprite LabelFrame;
  public UI2DSprite ItemImage;
  public TweenScale MyTweenScale;
  private string _name;
  private Sprite _image;
  private ItemType _itemType;

  public void Initialize(ItemModel item)
  {
    this._name = item.Name.Key;
    this._itemType = item.Type;
    this._image = item.Image.Asset;
    this.SetupItem();
  }

  public void ShowItem()
  {
    this.ItemImage.alpha = 1f;
    this.MyTweenScale.PlayForward();
  }

  private void SetupItem()
  {
    this.LabelTitle.text = this._name;
    this.ItemImage.sprite2D = this._image;
    this.LabelFrame.spriteName = this._itemType.ToString() + "Title";
  }
}
