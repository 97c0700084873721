/*
 * Turns short mouse clicks into clicks on world objects. When the left button is pressed and
 * released within a small distance, a ray is cast, UI hits and camera moves take precedence, and
 * Click is called on any Node hit. It also loads rebindable key codes from player prefs, and the
 * static IsEnabled switches processing on and off for the singleton instance.
 */
using UnityEngine;


namespace FENVIBEX.Common {
public class InputController : SingletonBehaviour<InputController>
{
	public const string kPrefUpKey = "PREF_KEY_UP";
	public const string kPrefDownKey = "PREF_KEY_DOWN";
	public const string kPrefLeftKey = "PREF_KEY_LEFT";
	public const string kPrefRightKey = "PREF_KEY_RIGHT";
	public const string kPrefZoomInKey = "PREF_KEY_ZOOM_IN";
	public const string kPrefZoomOutKey = "PREF_KEY_ZOOM_OUT";

	private bool _isEnabled = true;

	/// <summary>
	/// Stays at -1 until Initialize sets it to 4; no distance is below -1, so before then no
	/// release counts as a click.
	/// </summary>
	private float _clickThreshold = -1.0f;

	/// <summary>
	/// Indices 0 to 5 hold up, down, left, right, zoom in and zoom out, in that order.
	/// </summary>
	private int[] _keyCodes;

	private Vector2 _touchStartPosition;
	private Vector3 _clickStartPosition;

	private void Update() {
		if (!_isEnabled) {
			return;
		}

		// Mouse based events, for PC/Mac.

		// works for single-touch and mouse clicks
		ProcessMouse();
	}


	public static bool IsEnabled { 
		get {
			InputController ic = s_instance as InputController;
			if (ic != null) {
				return ic._isEnabled;
			}
			
			return false;
		} 

		set {
			InputController ic = s_instance as InputController;
			if (ic != null && ic._isEnabled != value) {
				ic._isEnabled = value;
			}		
		} 
	}

	/// <summary>
	/// Needs _keyCodes allocated, which Initialize does before calling it. Calling it again rereads
	/// the prefs after a rebind, with W, S, A, D, Z and X as defaults.
	/// </summary>
	public static void IntializeKeyCodes() {
		
		InputController ic = s_instance as InputController;
		if (ic != null) {
			ic._keyCodes[0] = FENVIBEXPlayerPrefs.GetInt(kPrefUpKey, (int)KeyCode.W);
			ic._keyCodes[1] = FENVIBEXPlayerPrefs.GetInt(kPrefDownKey, (int)KeyCode.S);
			ic._keyCodes[2] = FENVIBEXPlayerPrefs.GetInt(kPrefLeftKey, (int)KeyCode.A);
			ic._keyCodes[3] = FENVIBEXPlayerPrefs.GetInt(kPrefRightKey, (int)KeyCode.D);
			ic._keyCodes[4] = FENVIBEXPlayerPrefs.GetInt(kPrefZoomInKey, (int)KeyCode.Z);
			ic._keyCodes[5] = FENVIBEXPlayerPrefs.GetInt(kPrefZoomOutKey, (int)KeyCode.X);
		}
	}

	#region Boilerplate
	protected override void Initialize()
	{
		_clickThreshold = 4.0f;
		
		_keyCodes = new int[6];
		IntializeKeyCodes();
	}

	private void ProcessTouches() {
		// Only handle touches if there is only one.  Mouse events will handle multitouches (for pc's with touchscreens)		
		if (Input.touchCount > 0 && Input.touchCount == 1) {
		    Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began) {
				_touchStartPosition = touch.position;
			} else if (touch.phase == TouchPhase.Ended) {
				// Hack to get around raycasting every frame
				if((touch.position - _touchStartPosition).magnitude < _clickThreshold) {
					RaycastScreen(touch.position);
				}
			}
		}
	}

	private void ProcessMouse() {
		
		// A press and release less than 4 pixels apart counts as a click; a longer movement is
		// treated as a drag and casts no ray.
		if (Input.GetMouseButtonDown(0)) {
			_clickStartPosition = Input.mousePosition;
		} else if (Input.GetMouseButtonUp(0)) {
			// Hack to get around raycasting every frame
			if ((Input.mousePosition - _clickStartPosition).magnitude < _clickThreshold) {
				RaycastScreen(Input.mousePosition);
			}
		}
	}

	private void RaycastScreen(Vector3 positionScreenCoords) {
		
		// Check UI Clicks
		if (UICamera.isOverUI) {
			return;
		}
		
		// We perform a click
		bool ret = CameraController.IsCameraMoving;

		// Clicks are dropped while the camera is moving.
		if (ret) 
			return;
			
		// A UI element hit by UICamera's raycast also consumes the click.
		if (UICamera.Raycast(positionScreenCoords)) {
			return;
		}
			
		// We didnt hit the UI, so we can perform hits in the world
		Ray ray = Camera.main.ScreenPointToRay(positionScreenCoords);
		
		RaycastHit hit;
		// The mask 1<<9 limits hits to layer 9, within 100 units of the camera.
		if( Physics.Raycast(ray.origin, ray.direction, out hit, 100.0f, 1<<9) ) {
			Node node = hit.collider.GetComponent<Node>();
			if(node) {
				node.Click();
			}
		}
	}

	private void ProcessKeyboard(float deltaTime) {
		int translateY = 0;
		int translateX = 0;
		if (Input.GetKey((KeyCode)_keyCodes[0])) {
			translateY++;
		}
		if (Input.GetKey((KeyCode)_keyCodes[1])) {
			translateY--;
		}
		if (Input.GetKey((KeyCode)_keyCodes[3])) {
			translateX++;
		}
		if (Input.GetKey((KeyCode)_keyCodes[2])) {
			translateX--;
		}
		
		translateX = Mathf.Clamp(translateX, -1, 1);
		translateY = Mathf.Clamp(translateY, -1, 1);
	}
	#endregion
}
}
