using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UILabel))]
public class LabelClampHeight : MonoBehaviour
{
	public float ClampHeight
	{
		get { return _clampHeight; }
	}
	[SerializeField] private float _clampHeight;

	private UILabel _label;
	/// <summary>
	/// Captured in Awake so each resize starts again from the authored size.
	/// </summary>
	private int _startingFontSize;

	#region Mono

	private void Awake()
	{
		_label = GetComponent<UILabel>();
		_startingFontSize = _label.fontSize;
	}

	private void OnEnable()
	{
		StartCoroutine(CoroutineWaitAndResize());
	}

	#endregion

	#region Private	
	bool NeedsResizing()
	{
		return _label.height > ClampHeight;		 
	}
	#endregion

	#region Public
	public void ResizeHeight()
	{
		//reset size
		if(_label == null)
		{
			return;
		}
		// Resets first so a label that shrank earlier can grow back when its text gets shorter.
		_label.fontSize = _startingFontSize;
		if (!NeedsResizing())
			return;

		//decrement font size until it's small enough, failsafe on count
		for (var count = 0; count < 20; count++)
		{
			_label.fontSize--;
			if (!NeedsResizing())
				break;
		}
	}

	private IEnumerator CoroutineWaitAndResize()
	{
		//Wait until the end of frame for UpdateAnchors() and CalculatePrintedSize to be accurate
		yield return new WaitForEndOfFrame();
		// Runs once per enable; later text changes need ResizeHeight called explicitly.
		ResizeHeight();
	}
	#endregion (Public)
}
