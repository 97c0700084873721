/*
 * Pool of GameViewHighlight objects reached through a static instance, so callers can highlight a
 * Node or clear highlights without holding a reference. Awake keeps the first instance and
 * destroys this component on any later one. OnDestroy clears the static slot only if it still
 * points here. Every static method does nothing when no instance is alive.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public class HighlightPool : Pool<GameViewHighlight>
    {
        static HighlightPool s_instance = null;

        [SerializeField]
        SpriteRenderer _globalDarkeningRenderer;

        void Awake()
        {
            if(s_instance != null && s_instance != this)
            {
                Destroy(this);
                return;
            }

            s_instance = this;
        }

        protected override void OnDestroy()
        {
            if(s_instance == this)
            {
                s_instance = null;
            }
            base.OnDestroy();
        }

        public static void HighlightNode(Node node, float delay = 0f, bool addDarkening = true, SpawnObjectDelegate callback = null)
        {
            if(s_instance == null)
            {
                return;
            }
            if(node != null)
            {
                // The highlight is spawned at the node's world position and rotation, and the
                // delay and callback are handed to SpawnObject.
                s_instance.SpawnObject(node.transform.position, node.transform.rotation, delay, callback);
            }
        }

        public static void ClearHighlight(GameViewHighlight highlight, GameViewHighlight.ResetFinishedDelegate clearCallBack = null)
        {
            if(s_instance == null)
            {
                return;
            }
            // The object goes back to the pool first, then fades out and restores its renderer;
            // clearCallBack runs when that is done.
            s_instance.ResetObject(highlight);
            if(highlight != null)
            {
                highlight.Reset(true, clearCallBack);
            }
        }

        public static void ClearHighlights()
        {
            if(s_instance != null)
            {
                s_instance.ResetPool();
            }
            if(s_instance != null && s_instance._globalDarkeningRenderer != null)
            {
                s_instance._globalDarkeningRenderer.gameObject.SetActive(false);
            }
        }

        protected override void StartNewObject(GameViewHighlight newObject)
        {
            
        }
    }
}
