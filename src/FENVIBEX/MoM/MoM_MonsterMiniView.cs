/*
 * Shows one monster as a small view with its image, damage count and a token marking which copy it
 * is, and keeps damage and token in step with the model through its change events. LoadModel
 * subscribes and pushes the current values once; OnDestroy unsubscribes.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MonsterMiniView : MiniViewBase<MoM_NodeMonster>
	{
		[SerializeField] private UI2DSprite _sprite;
		[SerializeField] private UILabel LabelDamageCount;
		[SerializeField] private UISprite _spriteToken;
		[SerializeField] private UISprite _spriteTokenParent;

		protected override void LoadModel()
		{
			if (_model != null)
			{
				// Remove before add so reloading the same model doesn't subscribe twice.
				_model.DamageChanged -= OnDamageChanged;
				_model.DamageChanged += OnDamageChanged;
				_model.CopyIDChanged -= OnCopyIDChanged;
				_model.CopyIDChanged += OnCopyIDChanged;
			}

			if (_sprite != null && _model != null)
			{
				_sprite.autoResizeBoxCollider = true;
				_sprite.sprite2D = _model.Image;
				_sprite.ResizeCollider();
			}

			if (_model != null)
			{
				if (_spriteToken != null)
				{
					OnCopyIDChanged(_model.CopyID);
				}
				if (_spriteTokenParent != null)
				{
					string spriteForToken = MoM_NodeMonster.GetSpriteForToken(_model.CopyID);
					// The token's parent is hidden when the copy ID maps to no sprite name (null
					// or empty).
					_spriteTokenParent.gameObject.SetActive(!string.IsNullOrEmpty(spriteForToken));
				}
			}

			if (LabelDamageCount != null)
			{
				OnDamageChanged(Model.DamageCount);
			}
		}

		private void OnDamageChanged(int newDamCount)
		{
			LabelDamageCount.text = newDamCount.ToString();
		}

		private void OnCopyIDChanged(int newId)
		{
			if (_spriteToken != null)
			{
				_spriteToken.spriteName = MoM_NodeMonster.GetSpriteForToken(newId);
			}
		}


		private void OnDestroy()
		{
			if (_model != null)
			{
				_model.DamageChanged -= OnDamageChanged;
				_model.CopyIDChanged -= OnCopyIDChanged;
			}
		}
	}
}
