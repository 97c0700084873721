/*
 * Each tinter registers with Manager<MoM_HUDTinter> in Start, and setting Tint writes the color to
 * its widget only when it differs from the stored value.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	[RequireComponent(typeof(UIWidget))]
	public class MoM_HUDTinter : MonoBehaviour
	{
		private void Awake()
		{
			if (this._widgetToTint == null)
			{
				this._widgetToTint = base.GetComponent<UIWidget>();
			}
		}

		private void Start()
		{
			Manager<MoM_HUDTinter>.AddItem(this);
		}

		public Color Tint
		{
			get
			{
				return this._tint;
			}
			set
			{
				if (this._tint != value)
				{
					if (this._widgetToTint != null)
					{
						this._widgetToTint.color = value;
					}
					this._tint = value;
				}
			}
		}

		[SerializeField]
		private UIWidget _widgetToTint;

		/// <summary>
		/// Starts as green, so a first assignment of green never reaches the widget.
		/// </summary>
		private Color _tint = Color.green;
	}
}
