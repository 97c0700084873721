/*
 * Abstract base for message actions. OnEnter calls the subclass's PerformAction, which first calls
 * BeginDisplayMessage to resolve the localized text and the source object, then builds the popup
 * from GetStyle and GetPlacement. Subclasses call LogMessage when the player acts and FinishAction
 * once the popup has closed.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	public abstract class DisplayMessageBase : FsmStateAction
    {
        [RequiredField]
        [Tooltip("The Message to be displayed.")]
		public MoM_LocalizationPacket Message;
		public PopupPlacement.PopupCenterOn Pivot;

		/// <summary>
		/// Set by BeginDisplayMessage from the source object's MoM_NodeBase. It is null when there
		/// is no source or the source lacks that component.
		/// </summary>
		protected MoM_NodeBase _nodeSource;
		protected FsmGameObject _messageSource;
		
		protected abstract void PerformAction();

		public override void Reset()
		{
			_nodeSource = null;
			_messageSource = null;

			if (Message != null)
			{
				Message.Key = null;
			}

			base.Reset();
		}

		public override void OnEnter()
		{
			PerformAction();
		}

		public override string ErrorCheck()
		{
			string result;
			// An invalid message packet reports its own error before the base checks run.
			if (!Message.IsValid(out result))
				 return result;

			return base.ErrorCheck();
		}

		protected void BeginDisplayMessage(FsmGameObject messageSource)
		{
			_messageSource = messageSource;
			
			GameObject resolvedMessageSource;
			// If localization resolves its own source object, that object replaces the one passed
			// in.
			Message.LocalizedValue = Message.ResolveLocalization(out resolvedMessageSource);
			if (resolvedMessageSource != null)
				_messageSource = resolvedMessageSource;

			// Must run after the source is settled, because GetNodeSource reads _messageSource.
			_nodeSource = GetNodeSource();
		}

		protected PopupStyle GetStyle()
		{
			// Monster sources get a second sprite for their token; other nodes get only their node
			// sprite, and a missing node gets none.
			if (_nodeSource is MoM_NodeMonster)
			{
				MoM_NodeMonster monster = _nodeSource as MoM_NodeMonster;
				return new PopupStyle(_nodeSource.NodeSprite, MoM_NodeMonster.GetSpriteForToken(monster.CopyID));
			}
			else
				return new PopupStyle(_nodeSource != null ? _nodeSource.NodeSprite : null);
		}

		protected PopupPlacement GetPlacement()
		{
			// Without a live source object the popup is not anchored, and Vector3.zero is passed
			// instead of a position.
			if (_messageSource != null && _messageSource.Value != null)
				return new PopupPlacement(true, Pivot, _messageSource.Value.transform.position);
			else
				return new PopupPlacement(false, Pivot, Vector3.zero);
		}

		protected MoM_NodeBase GetNodeSource()
		{
			if (_messageSource == null || _messageSource.Value == null)
				return null;

			return _messageSource.Value.GetComponent<MoM_NodeBase>();
		}

		protected void LogMessage()
		{
			// Each log entry is stored under the current round.
			if (Message != null)
				MoM_MasterMessageCache.AddMessage(GameData.Round, Message);
		}
		
		protected void FinishAction()
		{
			Finish();
		}
	}
}
