/*
 * Modal yes/no warning. ShowWarning stores one callback, shows the localized text and fades the
 * dialog in. Confirm or Cancel invokes that callback once, with canceled false or true, then
 * clears it and fades out. IsShowing lets callers ignore input while the dialog is up; a second
 * ShowWarning replaces the earlier callback.
 */
using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM 
{
	public class MainMenuDialogWarning : MonoBehaviour
	{
		public delegate void FinishedDelegate( bool canceled );
		protected FinishedDelegate Finished;

		[SerializeField]
		UILabel _labelWarning = null;
		[SerializeField]
		TweenAlpha _tweenAlpha = null;

		private bool _isShowing = false;
		public bool IsShowing {
			get { return _isShowing; }
		}

		public void ShowWarning( string warningKey, FinishedDelegate finishedCallback ) {
			_isShowing = true;
			Finished = finishedCallback;
			if( _labelWarning != null ) {
				_labelWarning.text = Localization.Get( warningKey, true );
			}
			gameObject.SetActive( true );
			if( _tweenAlpha != null ) {
				FENVIBEXTools.ResetPlayForward( _tweenAlpha );
			}
		}

		public void Hide() {
			_isShowing = false;
			if( _tweenAlpha != null ) {
				FENVIBEXTools.ResetPlayReverse( _tweenAlpha );
			}
		}

		public void OnButtonCancel() {
			if( Finished != null ) {
				Finished( true );
				Finished = null;
			}
			Hide();
		}

		public void OnButtonConfirm() {
			if( Finished != null ) {
				Finished( false );
				Finished = null;
			}
			Hide();
		}
	}
}
