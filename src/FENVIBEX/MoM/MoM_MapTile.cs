/*
 * A map tile that registers itself with the tile manager when revealed and refreshes the map
 * bounds after a reveal or a hide. On hide it disables its renderer at once, or, when tweening
 * with an alpha tween present, after the tween finishes. Initialize also adds the tile serializer
 * component.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MapTile : Common.MapTile
    {
		public TileModel Model;

		private EventDelegate _tweenHideFinished;

		private void OnDestroy()
		{
			if(Model != null)
			{
				// The model is released as an asset when the tile object is destroyed.
				Resources.UnloadAsset(Model);
			}
		}

		public override void Reveal(bool notify, bool tween)
		{
			base.Reveal(notify, tween);
			MoM_MapTileManager.UpdateTileBounds();
		}

		public override void Hide(bool tween)
		{
			base.Hide(tween);
			if(_tweenAlpha != null && tween)
			{
				_tweenHideFinished = new EventDelegate(OnTweenHideFinished);
				_tweenAlpha.SetOnFinished(_tweenHideFinished);
			}
			else
			{
				OnTweenHideFinished();
			}
		}

		protected override void Initialize()
		{
			base.Initialize();

			NGUITools.AddMissingComponent<MoM_TileSerializer>(gameObject);
		}

        protected override void OnReveal()
        {
			MoM_MapTileManager.AddTile(this, true);
        }

        private void OnTweenHideFinished()
		{
			if(_renderer != null)
			{
				_renderer.enabled = false;
			}

			if(_tweenAlpha != null && _tweenHideFinished != null)
			{
				_tweenAlpha.RemoveOnFinished(_tweenHideFinished);
			}

			MoM_MapTileManager.UpdateTileBounds();
		}
	}
}
