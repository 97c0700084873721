/*
 * One party seat. Load shows an investigator's icon, enables the button and marks the seat taken.
 * Unload reverses this and makes the investigator's tile full colour and clickable again. A click
 * only raises Selected with this seat, and the listener decides what happens.
 */
using UnityEngine;
namespace FENVIBEX.MoM;

public class InvestigatorPartySlot : MonoBehaviour
{
	public UI2DSprite InvestigatorIcon;

	public InvestigatorSelectionSlot myInvestigator;

	public bool isSelected = false;

	public UIButton MyButton;

	public event InvestigatorSelectionManager.SelectedPartyDelegate Selected;

	private void Start()
	{
		MyButton.isEnabled = false;
	}

	public void Load(InvestigatorSelectionSlot investigator)
	{
		MyButton.isEnabled = true;
		isSelected = true;
		InvestigatorIcon.sprite2D = investigator.Icon;
		myInvestigator = investigator;
	}

	public void Unload()
	{
		MyButton.isEnabled = false;
		isSelected = false;
		if (myInvestigator != null)
		{
			myInvestigator.MyButton.isEnabled = true;
			myInvestigator.InvestigatorPortrait.color = new Color(1f, 1f, 1f);
			myInvestigator.InvestigatorFrame.color = new Color(1f, 1f, 1f);
		}
		myInvestigator = null;
		InvestigatorIcon.sprite2D = null;
	}

	public void OnClicked()
	{
		if (this.Selected != null)
		{
			this.Selected(this);
		}
	}
}
