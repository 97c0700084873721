using UnityEngine;

/// <summary>
/// Allows dragging on the object to pass the drag events to the parent scroll view.
/// Works with both the UIPanel-based scroll views as well as UIScrollView (Physics).
/// </summary>
public class UIDragScrollViewInfinite : UIDragScrollView
{
	void OnScroll(float delta)
	{
		// Forwards the wheel delta even when the scroll view has nowhere further to go.
		if (scrollView && NGUITools.GetActive(this))
			scrollView.Scroll(delta, true);
	}
}
