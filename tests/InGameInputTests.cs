using FENVIBEX.MoM;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Which mouse presses InputController passes on to the node under them.</summary>
	public class InGameInputTests
	{
		// In the investigator phase, with the door revealed in the middle of the screen: a press
		// that moves 4 pixels is a drag, a click over a widget belongs to the UI, and a hidden door
		// has no collider to hit; none reaches the door. A click that moves 3 pixels does.
		[Fact]
		public void OnlyShortClicksOffTheUiReachAVisibleNode()
		{
			InGameSceneHelper.ResetWorld();
			MoM_NodeFeature door = null;
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}},
					{'type':'RevealNode','fields':{'Node':'Map/Tile_Hall/Door','Highlight':false}}]}]}",
				s => { InGameSceneHelper.AddCameraRig(); door = InGameSceneHelper.AddNode<MoM_NodeFeature>(s, "Hall", "Door",
					"{'name':'Door','states':[{'name':'Closed','transitions':[{'event':'NODE CLICKED','to':'Open'}]},{'name':'Open'}]}"); });
			InGameSceneHelper.StartGame(scene);
			GameController.EndCurrentPhase(false);
			PlayMakerFSM doorFsm = door.GetComponent<PlayMakerFSM>();
			Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

			InGameSceneHelper.MouseClick(centre, centre + new Vector3(4f, 0f, 0f));
			Assert.Equal("Closed", doorFsm.ActiveStateName);

			UICamera.Hover(new GameObject("Button"));
			InGameSceneHelper.MouseClick(centre, centre);
			UICamera.Hover(null);
			Assert.Equal("Closed", doorFsm.ActiveStateName);

			door.Hide(false);
			InGameSceneHelper.MouseClick(centre, centre);
			Assert.Equal("Closed", doorFsm.ActiveStateName);

			door.Reveal(false, false);
			InGameSceneHelper.MouseClick(centre, centre + new Vector3(3f, 0f, 0f));
			Assert.Equal("Open", doorFsm.ActiveStateName);
		}

		// A drag on empty space reaches the drag-camera (NGUI's fall-through object): with no tile
		// revealed it does nothing; once the Hall (4 x 4 units at the origin) is revealed, a drag
		// pans the camera's focus point within the map bounds (the first drag event of a press is
		// swallowed), and a drag past the bounds springs back to the nearest revealed tile.
		[Fact]
		public void DraggingEmptySpacePansTheCameraWithinTheRevealedMap()
		{
			InGameSceneHelper.ResetWorld();
			Transform focus = null;
			var scene = InGameSceneHelper.Build(@"{'name':'Story','states':[
				{'name':'Idle','transitions':[{'event':'BEGIN SCENARIO','to':'Setup'}]},
				{'name':'Setup','actions':[{'type':'RevealTile','fields':{'Tile':'Map/Tile_Hall','FocusCamera':false}}]}]}",
				s => { focus = InGameSceneHelper.AddCameraRig().transform.parent.parent;
					new GameObject("MapBounds").AddComponent<FENVIBEX.Common.MapBounds>();
					s.Tile("Hall").GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(400, 400), new Rect(0f, 0f, 400f, 400f), new Vector2(0.5f, 0.5f)); });
			System.Action<float> drag = dx =>
			{
				UICamera.Press(null, true);
				UICamera.Drag(null, new Vector2(1f, 0f));
				UICamera.Drag(null, new Vector2(dx, 0f));
				UICamera.Press(null, false);
				Engine.Run(30);
			};

			drag(2f);
			Assert.Equal(Vector3.zero, focus.position);

			InGameSceneHelper.StartGame(scene);
			drag(2f);
			Assert.InRange(focus.position.x, -2.1f, -2f);

			drag(5f);
			Assert.True(Engine.RunUntil(() => Mathf.Abs(focus.position.x) < 0.01f, 150));
		}
	}
}
