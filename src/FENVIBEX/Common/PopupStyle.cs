using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	///     Helper class used to style popups created by the Unity Main View
	///		Allows for the style to be easily overridden with additional parameters
	/// </summary>
	public struct PopupStyle
	{
		/// <summary>
		///     Sprite used for node
		/// </summary>
		public readonly Sprite NodeSprite;
		
		/// <summary>
		/// Null unless the two-argument constructor sets it.
		/// </summary>
		public readonly string SpriteExtraName;
		
		/// <summary>
		/// A struct's constructor must assign every readonly field, so this overload sets
		/// SpriteExtraName to null.
		/// </summary>
		public PopupStyle(Sprite nodeSprite)
		{
			NodeSprite = nodeSprite;
			SpriteExtraName = null;
		}

		public PopupStyle(Sprite nodeSprite, string extraSpriteName)
		{
			NodeSprite = nodeSprite;
			SpriteExtraName = extraSpriteName;
		}
	}
}
