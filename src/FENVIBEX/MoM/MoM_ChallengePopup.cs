/*
 * Shows a popup of challenge options, each labelled from its item's localization, and hands the
 * chosen item back to the caller. Show stores the callback, updates the message text when a
 * localized text field is set, builds the choice buttons through the base class, then activates
 * the popup.
 */
using System;
using FENVIBEX.Common;
using UnityEngine;


namespace FENVIBEX.MoM
{
	public class MoM_ChallengePopup : MoM_OptionsPopupBase<MessageChallengeItem>
	{
		public delegate void ChoiceSelectedDelegate(MessageChallengeItem item);

		private ChoiceSelectedDelegate _callback;

		public void Show(LocalizationPacket messageLocalization, MessageChallengeItem[] resultOptions, ChoiceSelectedDelegate callback)
		{
			_callback = callback;

			if (_localizedText != null)
			{
				_localizedText.UpdateLocalization(messageLocalization);
			}

			InitiailzeChoices(resultOptions);

			gameObject.SetActive(true);
		}

		protected override void InitializeButton(GameViewButton button, MessageChallengeItem model)
		{
			if (button != null)
			{
				button.SetLocalization(model.LabelLocalization);
			}
		}

		protected override void OnModelSelected(MessageChallengeItem model)
		{
			if (_callback != null)
			{
				_callback(model);
			}
		}
	}

	[Serializable]
	public class MessageChallengeItem
	{
		public int Value;
		public LocalizationPacket LabelLocalization;
	}
}
