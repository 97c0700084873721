/*
 * Base for clickable board nodes that sets up orientation, serialization and click handling. Nodes
 * aligned to the view plane are rotated before the base Start runs. Unaligned nodes lose their
 * collider in Initialize and draw at sorting order -1, and every node hides itself at the end of
 * Start. A click reaches the global node-clicked handler only in the Investigator phase with no
 * message, input delay or puzzle showing, and first closes any open monster or item menu.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public abstract class MoM_NodeBase : Node
	{
		public bool alignToViewPlane = true;

		protected override void Start()
		{
			if (alignToViewPlane)
			{
				Common.CameraAlignment.AlignToViewPlane(this.transform);
			}

			base.Start();

			if (_renderer != null && alignToViewPlane == false)
			{
				_renderer.sortingOrder = -1;
			}

			Hide();
		}

		protected override void Initialize()
		{
			base.Initialize();

			if (_collider != null && alignToViewPlane == false)
			{
				Destroy(_collider);
			}

			var serializer = gameObject.AddMissingComponent<MoM_NodeSerializer>();
			if (serializer == null)
			{
				DebugBehaviour.LogError("Unable to add serializer to " + gameObject);
				return;
			}
			serializer.Initialize();
		}

		protected override void OnNodeClicked()
		{
			if (_fsm == null)
			{
				return;
			}

			if (MoM_Globals.IsShowingMessage)
			{
				return;
			}

			// Any positive delay drops the click entirely instead of putting it off.
			if (GameController.InputDelay > 0)
			{
				return;
			}

			if (PuzzleViewController.IsVisible)
			{
				return;
			}

			if (GameController.CurrentPhase != GamePhase.Investigator)
			{
				// During the horror step of the Mythos phase, remind the players instead of handling the click
				if (GameController.CurrentPhase == GamePhase.Mythos && MoM_Globals.IsHorrorStep)
				{
					MessageViewManager.ShowNormal(new LocalizationPacket("UI_HORROR_STEP_MESSAGE"),
						default(Common.PopupStyle),
						new Common.PopupPlacement(false, Common.PopupPlacement.PopupCenterOn.Center, Vector3.zero),
						OnMythosReminderFinished);
				}
				return;
			}

			if (MenuViewManager<MoM_NodeMonster>.IsVisible)
			{
				MenuViewManager<MoM_NodeMonster>.Hide();
			}

			if (MenuViewManager<MoM_NodeItem>.IsVisible)
			{
				MenuViewManager<MoM_NodeItem>.Hide();
			}

			AudioController.PlaySound(SoundID.UI_Button1);
			MoM_Globals.InvokeNodeClicked(_fsm.Fsm);
		}

		static void OnMythosReminderFinished()
		{
			MessageViewManager.Hide();
		}
	}
}
