/*
 * Restores and clears the visible state of one map's tiles and nodes. Reveal runs Initialize when
 * the tile array is missing and stops with a logged error if tiles or nodes are still absent. It
 * then shows, without notification or tween, only the tiles the tile manager records as revealed
 * in any round and only the nodes flagged as revealed. Hide turns off each currently visible tile,
 * tweened, and each visible node. Initialize also adds the alpha tween and builds two finish
 * callbacks; each detaches itself and refreshes the manager's map bounds, and the hide one also
 * deactivates the map.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_Map : Common.Map
	{
		private TweenAlpha _tweenAlpha;

		private EventDelegate _callbackReveal;
		private EventDelegate _callbackHide;

		public void Reveal(bool tween)
		{
			if(_tiles == null)
			{
				Initialize();
				if(_tiles == null)
				{
					DebugBehaviour.LogError("No tiles found for map");
					return;
				}

				if(_nodes == null)
				{
					DebugBehaviour.LogError("No nodes found for map");
					return;
				}
			}

			for(var i = 0; i < _tiles.Length; ++i)
			{
				var tile = _tiles[i] as MoM_MapTile;
				// Passing false asks about the whole game rather than only the current round, so
				// tiles revealed in earlier rounds come back as well.
				if(tile != null && MoM_MapTileManager.HasTileBeenRevealed(tile, false)) 
				{
					tile.Reveal(false, false);
				}
			}

			for(var i = 0; i < _nodes.Length; ++i)
			{
				var node = _nodes[i] as MoM_NodeBase;
				if(node != null && node.HasBeenRevealed)
				{
					node.Reveal(false);
				}
			}
		}
		
		public void Hide(bool tween)
		{
			if(_tiles == null)
			{
				DebugBehaviour.LogError("No tiles found for map");
				return;
			}

			if(_nodes == null)
			{
				DebugBehaviour.LogError("No nodes found for map");
				return;
			}

			for(var i = 0; i < _tiles.Length; ++i)
			{
				var tile = _tiles[i] as MoM_MapTile;
				if(tile != null && tile.IsVisible) 
				{
					tile.Hide(true);
				}
			}

			for(var i = 0; i < _nodes.Length; ++i)
			{
				var node = _nodes[i] as MoM_NodeBase;
				if(node != null && node.IsVisible)
				{
					node.Hide();
				}
			}
		}

		protected override void Initialize()
		{
			base.Initialize();

			_callbackReveal = new EventDelegate(OnRevealFinished);
			_callbackHide = new EventDelegate(OnHideFinished);
			
			_tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
		}

        private void OnRevealFinished()
        {
            if(_tweenAlpha != null)
			{
				_tweenAlpha.RemoveOnFinished(_callbackReveal);
			}
            MoM_MapTileManager.UpdateTileBounds();
        }

        private void OnHideFinished()
        {
			if(_tweenAlpha != null)
			{
				_tweenAlpha.RemoveOnFinished(_callbackHide);
			}
			SetActive(false);
            MoM_MapTileManager.UpdateTileBounds();
        }
    }
}
