/*
 * A store entry button that opens the shared StoreProductPopup with itself.
 */
using UnityEngine;

/// <summary>
/// Basic store buy dialog
/// </summary>
public class StoreItem : MonoBehaviour
{
	public enum ItemID
	{
		Invalid = 0,
		BattleLoreCommand,
		HeyThatsMyFish,
		StarWarsDice,
		ElderSignOmens,
		ArkhamHorror,
		ElderSign,
		EldritchHorror,
		XCOMTBG
	}
		
	public StoreProductPopup MyStoreMenu;

	public RuntimeTexture SmallImage;
	public RuntimeTexture LargeImage;
	
	public ItemID MyID;
	
	// UIButton handler
	public void Clicked()
	{
		MyStoreMenu.Show(this);
	}
	
	void Awake()
	{
		// Three of the IDs are deactivated at Awake, so only the remaining entries appear in the
		// store.
		gameObject.SetActive(IsShown());
	}
	
	private bool IsShown()
	{
		return MyID != ItemID.HeyThatsMyFish &&
			   MyID != ItemID.StarWarsDice &&
			   MyID != ItemID.XCOMTBG;
	}
}
