/*
 * Moves and zooms the camera by moving a focus point and placing a camera parent between two
 * zoom-limit transforms. It is driven through static methods that act on the singleton instance
 * and do nothing when there is none. Snap and drag change the focus point at once. MoveCameraTo
 * runs one coroutine at a time that eases the focus point and zoom together, then invokes an
 * optional callback. A drag outside the map bounds springs the focus point back inside, aiming at
 * the nearest map tile when one is found.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.Common {
public class CameraController : SingletonBehaviour<CameraController>
{
	public delegate void CameraMoveFinishedDelegate();

	private SpringPositionNew _spring;

	/// <summary>
	/// Eases from 0 to 1 over 0 to 1; it shapes only the focus-point position, while zoom during a
	/// move follows elapsed time linearly.
	/// </summary>
	private AnimationCurve		_animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	public Vector2 PanScale = Vector2.one;
	/// <summary>
	/// Multiplies Scroll's delta: with _curZoom 0.5, delta 0.2 and scale 1, the zoom becomes 0.7.
	/// </summary>
	public float ZoomScale = 1.0f;

	[SerializeField] private Transform _focusPoint;
	[SerializeField] private Transform _cameraParent;

	[SerializeField] private Transform _zoomInMax;
	[SerializeField] private Transform _zoomOutMax;

	public Bounds CameraBounds;

	public Transform ClosestRestTransform = null;

	/// <summary>
	/// Zoom as a fraction: 0 places the camera parent at _zoomOutMax, 1 at _zoomInMax.
	/// </summary>
	private float _curZoom = 1.0f;

	/// <summary>
	/// Non-null while a move runs; IsCameraMoving reads it, and InputController skips click
	/// raycasts while it is set.
	/// </summary>
	private Coroutine _movingCoroutine = null;
	private CameraMoveFinishedDelegate _callbackFinished = null;

	public static Transform FocalPoint { 
		get {
			CameraController cc = s_instance as CameraController;
			if (cc != null) {
				return cc._focusPoint;
			}

			return null;
		} 
	}

	public static float ZoomPercentage { 
		get {
			CameraController cc = s_instance as CameraController;
			if (cc != null) {
				return cc._curZoom;
			}
			
			return 0.0f;
		} 
	}

	public static void Drag(Vector2 delta) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			// The delta is added in the focus point's local space; a push outside the map then
			// starts a spring back.
			cc._focusPoint.localPosition += (Vector3)delta;
			ConstrainToBounds(false);
		}
	}

	public static void Scroll(float delta) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplForceZoom(cc._curZoom + delta * cc.ZoomScale);
		}
	}

	public static void ForceZoom(float percentage) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplForceZoom(percentage);
		}
	}	

	public static void SnapCameraTo(Vector3 worldPos) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc._focusPoint.position = worldPos;
		}
	}

	public static void SnapCameraTo(Vector3 worldPos, float zoomPercentage) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc._focusPoint.position = worldPos;
			cc.ImplForceZoom(zoomPercentage);
		}
	}



	public static void MoveCameraTo(Vector3 worldPos) {
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplMoveCameraTo(worldPos, 1.5f, cc._curZoom, null);
		}
	}

	public static void MoveCameraTo(Vector3 worldPos, float duration) {
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplMoveCameraTo(worldPos, duration, cc._curZoom, null);
		}	
	}

	public static void MoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplMoveCameraTo(worldPos, duration, zoomPercentage, null);
		}
	}

	public static void MoveCameraTo(Vector3 worldPos, float duration, CameraMoveFinishedDelegate callbackFinished) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplMoveCameraTo(worldPos, duration, cc._curZoom, callbackFinished);
		}
	}

	public static void MoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage, CameraMoveFinishedDelegate callbackFinished) {
		
		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			cc.ImplMoveCameraTo(worldPos, duration, zoomPercentage, callbackFinished);
		}
	}

	public static bool IsCameraMoving {
		get {
			CameraController cc = s_instance as CameraController;
			return cc != null && cc._movingCoroutine != null;
		}
	}

	/// <summary>
	/// Returns true only when the focus point was outside the map and a correction was applied or
	/// started.
	/// </summary>
	public static bool ConstrainToBounds(bool immediate) {

		CameraController cc = s_instance as CameraController;
		if (cc != null) {
			return cc.ImplConstrainToPoint(immediate);
		}

		return false;
	}

	public static void SetSpringEnable(bool isEnabled) {
		
		CameraController cc = s_instance as CameraController;
		
		if (cc != null && cc._spring != null) {
			cc._spring.enabled = isEnabled;
		}
	}


	#region Boilerplate
	protected override void Initialize()
	{
	}

	private bool ImplConstrainToPoint(bool immediate) {

		if (_focusPoint != null) {
			Vector3 desiredPosition = _focusPoint.position;

			// While a spring is enabled no new target is computed, so repeated drags do not
			// restart it.
			if (_spring != null && _spring.enabled) {
				return false;
			}

			// CONSTRAINTS
			if (MapBounds.Contains(desiredPosition)) {
				return false;
			}

			// We are out of bounds, lets go back inbounds
			MapTile closestTile = MapTileManager.GetClosestTile(desiredPosition);
			if (closestTile != null) {
				desiredPosition = closestTile.transform.position;
			} else {
				desiredPosition = MapBounds.ClampToBounds(desiredPosition);
			}

			if (immediate) {
				_focusPoint.position = desiredPosition;
			} else {			
				// The returned spring is kept in _spring, and while it is enabled later constraint
				// checks return early.
				_spring = SpringPositionNew.Begin(_focusPoint.gameObject, desiredPosition, 2.0f);
				_spring.ignoreTimeScale = true;
				_spring.worldSpace = true;
			}
			return true;
		}

		return false;
	}
		
	private void ClampToBounds(Vector3 translationWorldSpace) {
		
		if (_focusPoint == null) {
			return;
		}
		
		Vector3 desiredPosition = _focusPoint.position + translationWorldSpace;

		if (!MapBounds.Contains(desiredPosition)) {
			return;
		}
		
		_focusPoint.position = desiredPosition;
	}

	private void ImplForceZoom(float percentage) {	

		if (_cameraParent == null) {
			return;
		}

		percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
		// An unchanged zoom skips the transform writes.
		if (_curZoom == percentage) {
			return;
		}
		
		// Position, rotation and scale are all interpolated between the two limit transforms, so
		// 0.5 puts the camera parent halfway between them.
		_cameraParent.position = Vector3.Lerp(_zoomOutMax.position, _zoomInMax.position, percentage);
		_cameraParent.rotation = Quaternion.Lerp(_zoomOutMax.rotation, _zoomInMax.rotation, percentage);
		_cameraParent.localScale = Vector3.Lerp(_zoomOutMax.localScale, _zoomInMax.localScale, percentage);
			
		_curZoom = percentage;
	}

	private void ImplMoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage, CameraMoveFinishedDelegate callbackFinished) {
		// A move that is cut short still gets its callback, invoked before the new one is stored,
		// so each callback fires once.
		if (_movingCoroutine != null) {
			StopCoroutine(_movingCoroutine);
			
			if (_callbackFinished != null) {
				_callbackFinished.Invoke();
				_callbackFinished = null;
			}
		}
		
		_callbackFinished = callbackFinished;
		_movingCoroutine = StartCoroutine(CoroutineMoveCameraTo(worldPos, duration, zoomPercentage));
	}

	private IEnumerator CoroutineMoveCameraTo(Vector3 worldPos, float duration, float zoomPercentage) {
		
		if (_focusPoint != null) {
			// Blocks input for the length of the move by adding to the shared delay.
			GameController.InputDelay += duration;
			
			Vector3 startPosition = _focusPoint.position;
			float startZoomLevel = _curZoom;
			float zoomRange = (zoomPercentage - _curZoom);

			// A near-zero move just waits 0.2 s: the zoom change is under 0.01 and the distance
			// under 0.1, since 0.01 here is a squared distance.
			if (Mathf.Abs(zoomRange) < 0.01f && Vector3.SqrMagnitude(worldPos - startPosition) < 0.01f) {
				yield return new WaitForSeconds(0.2f);
			} else {			
				float elapsedTime = 0.0f;
				float percentage = 0.0f;
				// The loop stops once percentage passes 1, so the last frame can fall short of the
				// target; the exact end values are written after the loop.
				while (percentage <= 1.0f) {
					_focusPoint.position = Vector3.Lerp(startPosition, worldPos, _animationCurve != null ? _animationCurve.Evaluate(percentage) : percentage);
					ImplForceZoom(startZoomLevel + percentage * zoomRange);
					elapsedTime += Time.deltaTime;
					percentage = elapsedTime / duration;
					yield return null;
				}
			}
			_focusPoint.position = worldPos;
			ImplForceZoom(zoomPercentage);
			_movingCoroutine = null;
		} 
		
		// The callback runs even when there is no focus point.
		if (_callbackFinished != null) {
			_callbackFinished.Invoke();
			_callbackFinished = null;
		}
	}

	#endregion
}
}
