// Stand-in for NGUI's widgets (UIRect, UIWidget, UISprite, UITexture, UI2DSprite, UILabel, UIPanel, UIRoot; the library cannot be had here): each holds its state.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public int absolute = 0;

		public AnchorPoint() { }
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }
	/// <summary>
	/// Empty in this stub, so anchors never move or resize a rect, unlike NGUI, where UpdateAnchors
	/// repositions the rect from its anchor targets.
	/// </summary>
	public virtual void UpdateAnchors() { }

	/// <summary>
	/// Empty in this stub, unlike NGUI, where ResetAnchors refreshes the cached anchor targets.
	/// </summary>
	public void ResetAnchors() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[NonSerialized] protected Texture mTexture;

	public bool autoResizeBoxCollider = false;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	/// <summary>The widget's offset of its bottom-left corner from its position, as a fraction of its size, per pivot.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = (mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft) ? 0f
				: (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) ? 1f : 0.5f;
			float y = (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) ? 0f
				: (mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight) ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, minWidth);
		h = Mathf.Max(h, minHeight);
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	/// <summary>Fits a BoxCollider on the same object to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector2 po = pivotOffset;
		box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Vertically }

	[SerializeField] protected Flip mFlip = Flip.Nothing;

	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}

	public override Texture mainTexture
	{
		get { return mSprite != null ? mSprite.texture : mTexture; }
		set { base.mainTexture = value; }
	}
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center }
}

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	[SerializeField] protected int mFontSize = 16;
	[SerializeField] protected int mSpacingY = 0;
	[SerializeField] protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>The panel's size: the clipping rectangle's, or the screen's for an unclipped panel.</summary>
	public float width { get { return mClipRange.z > 0f ? mClipRange.z : Screen.width; } }
	public float height { get { return mClipRange.w > 0f ? mClipRange.w : Screen.height; } }
}

public class UIRoot : MonoBehaviour
{
	/// <summary>Refreshes every active label that is localized: UILocalize gets OnLocalize, the game's own localizers get UpdateLocalization.</summary>
	public static void LocalizeAllLabels()
	{
		NGUIMessage.Broadcast("OnLocalize", null, false);
		NGUIMessage.Broadcast("UpdateLocalization", null, false);
	}

	/// <summary>Switches localized textures to the language: each active behaviour with OnLocalizeTexture(string) gets it.</summary>
	public static void LocalizeAllTextures(string languageCode)
	{
		NGUIMessage.Broadcast("OnLocalizeTexture", languageCode, true);
	}
}
