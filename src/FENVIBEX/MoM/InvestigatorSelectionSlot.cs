/*
 * One available investigator shown as a clickable tile. Initialize must run first: it stores the
 * model, loads the portrait texture and icon sprite, and shows the portrait and the localized
 * name. A party seat later reads Icon when it takes this investigator. A click raises Selected
 * with this tile.
 */
using UnityEngine;
namespace FENVIBEX.MoM;

public class InvestigatorSelectionSlot : MonoBehaviour
{
	public UITexture InvestigatorPortrait;

	public UISprite InvestigatorFrame;

	public UIButton MyButton;

	public UILabel LabelName;

	public event InvestigatorSelectionManager.SelectedInvestigatorDelegate Selected;

	private InvestigatorModel _investigator;

	private Texture2D _investigatorImage;

	private Sprite _investigatorIcon;

	private void OnDestroy()
	{
		if (_investigatorImage != null)
		{
			_investigatorImage = null;
		}
		if (_investigatorIcon != null)
		{
			_investigatorIcon = null;
		}
	}

	public Sprite Icon
	{
		get
		{
			return _investigatorIcon;
		}
	}

	public InvestigatorModel Model
	{
		get
		{
			return _investigator;
		}
	}

	public void Initialize(InvestigatorModel investigator)
	{
		_investigator = investigator;
		_investigatorImage = investigator.LoadImage();
		_investigatorIcon = investigator.LoadIcon();
		InvestigatorPortrait.mainTexture = _investigatorImage;
		LabelName.text = Localization.Get(investigator.Name.Key);
	}

	public void OnClicked()
	{
		if (this.Selected != null)
		{
			this.Selected(this);
		}
	}
}
