/*
 * Switches among three collection sub-menus. ShowCollectionMenu activates this object and its main
 * sub-menu. ShowMenu hides all three, then activates the given one; with null, all stay hidden and
 * no sound plays. HideAll needs all three references assigned.
 */
using UnityEngine;


namespace FENVIBEX.MoM
{
	public class MenuCollectionManager : MonoBehaviour {

		public GameObject MainMenu;
		public GameObject Edition2ndMenu;
		public GameObject Edition1stMenu;

		public void ShowCollectionMenu() {
			FENVIBEX.Common.AudioController.PlaySound( SoundID.UI_Button1 );
			gameObject.SetActive( true );
			HideAll ();
			MainMenu.SetActive( true );
		}

		public void Hide() {
			gameObject.SetActive( false );
			FENVIBEX.Common.AudioController.PlaySound( SoundID.UI_Button1 );
		}

		public void ShowMenu( GameObject menu ) {
			HideAll ();
			if( menu != null ) {
				FENVIBEX.Common.AudioController.PlaySound( SoundID.UI_Button1 );
				menu.SetActive( true );
			}
		}

		public void HideAll() {
			MainMenu.SetActive( false );
			Edition2ndMenu.SetActive( false );
			Edition1stMenu.SetActive( false );
		}
	}
}
