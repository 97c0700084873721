/*
 * Activates the UI panels when the scene starts, removes the developer console, and applies the
 * chosen message text size to both message views.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_UIController : MonoBehaviour
	{
		[SerializeField] private GameObject HUD;
		[SerializeField] private MoM_MessagePopup MessagePopup;
		[SerializeField] private GameObject ItemsPanel;
		[SerializeField] private MoM_MonsterMenuViewManager MonsterPanel;
		[SerializeField] private MoM_InGameMenuManager InGameMenu;
		[SerializeField] private GameObject PhaseTransition;
		[SerializeField] private GameObject PuzzleView;
		[SerializeField] private GameObject DeveloperConsole;



		/// <summary>
		/// Activating inactive panels here lets their own Awake run before they are first used.
		/// </summary>
		private void Awake()
		{
			StartGameObject(HUD);
			StartGameObject(MessagePopup.gameObject);			
			StartGameObject(ItemsPanel);
			StartGameObject(MonsterPanel.gameObject);	
			StartGameObject(InGameMenu.gameObject);
			StartGameObject(PhaseTransition);
			StartGameObject(PuzzleView);

			// Destroys the assigned console, or when none is assigned looks it up in the scene by
			// name.
			if (DeveloperConsole != null)
			{
				Destroy(DeveloperConsole);
			}
			else
			{
				GameObject developerConsole = GameObject.Find("Panel_DeveloperConsole");
				if (developerConsole != null)
				{
					Destroy(developerConsole);
				}
			}
		}

		/// <summary>
		/// Maps a font preference key to size and width: default gives 24 and 664, large gives 28
		/// and 825; an unknown key falls back to default and rewrites the saved preference.
		/// </summary>
		public void SetMessageFontSize(string fontsize)
		{
			int fontSizeInt = 24;
			int textWidth = 664;
			int verticalOffset = 0;
			switch(fontsize)
			{
				case "UI_DEFAULT_TEXTSIZE":
					fontSizeInt = 24;
					textWidth = 664;
				break;
				case "UI_LARGE_TEXTSIZE":
					fontSizeInt = 28;
					textWidth = 825;
				break;
				default:
					fontSizeInt = 24;
					textWidth = 664;
					Debug.Log("Invalid font size: " + fontsize + " - Setting size to default size");
					FENVIBEXPlayerPrefs.SetString("PREF_FONT", "UI_DEFAULT_TEXTSIZE");
				break;                
			}

			// Thai text gets a vertical offset of 12.
			if (MoM_Globals.IsThai())
			{
				verticalOffset = 12;
			}


			MonsterPanel.MessageView.SetTextSize(fontSizeInt, textWidth, verticalOffset);
			MessagePopup.SetTextSize(fontSizeInt, textWidth, verticalOffset);
		}

		private static void StartGameObject(GameObject go)
		{
			if (go != null && !go.activeInHierarchy)
			{
				go.SetActive(true);
			}
		}
	}
}
