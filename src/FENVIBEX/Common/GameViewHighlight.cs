/*
 * Shows a tinted copy of a sprite, scaled slightly larger so it forms a border around the
 * original, and can fade it out and restore the renderer to its defaults. Awake records the
 * renderer's sorting layer and order. SetSortingLayer may change them, and the reset coroutine
 * puts them back before it calls the caller's callback.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.Common
{
    public class GameViewHighlight : MonoBehaviour
    {
        public delegate void ResetFinishedDelegate();

        public SpriteRenderer HighlightRenderer;

        public int BorderSizePixels = 5;

        [SerializeField]
        TweenAlpha _tweenAlpha;

        int _originalSortingLayerID = 0;

        int _originalSortingOrder = 0;

        void Awake()
        {
            _originalSortingLayerID = HighlightRenderer.sortingLayerID;
            _originalSortingOrder = HighlightRenderer.sortingOrder;
        }

        public void SetSortingLayer(string layerName, int sortingOrder)
        {
            // A null or empty layer name leaves both sorting values unchanged.
            if(!string.IsNullOrEmpty(layerName))
            {
                HighlightRenderer.sortingLayerName = layerName;
                HighlightRenderer.sortingOrder = sortingOrder;
            }
        }

        public void InitializeHighlight(Sprite spriteShape, Color highlightColor)
        {
            HighlightRenderer.sprite = spriteShape;
            HighlightRenderer.color = highlightColor;
            float width = spriteShape.rect.width;
            float height = spriteShape.rect.height;
            // Each axis grows by BorderSizePixels over the sprite's size: a 100 by 50 pixel sprite
            // with a 5 pixel border gives a scale of 1.05 by 1.1.
            this.transform.localScale = new Vector3((width + BorderSizePixels) / width, (height + BorderSizePixels) / height, 1);
            if(_tweenAlpha != null)
            {
                FENVIBEXTools.ResetPlayForward(_tweenAlpha);
            }
        }

        public void Reset(bool tweenOut, ResetFinishedDelegate resetCallBack)
        {
            StartCoroutine(CoroutineResetHighlight(tweenOut, resetCallBack));
        }

        IEnumerator CoroutineResetHighlight(bool tweenOut, ResetFinishedDelegate resetCallBack)
        {
            if(_tweenAlpha != null && tweenOut)
            {
                _tweenAlpha.value = 1f;
                yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenAlpha));
            }
            HighlightRenderer.sprite = null;
            HighlightRenderer.color = Color.black;
            HighlightRenderer.sortingLayerID = _originalSortingLayerID;
            HighlightRenderer.sortingOrder = _originalSortingOrder;
            this.transform.localScale = Vector3.one;
            if(resetCallBack != null)
            {
                resetCallBack();
            }
        }
    }
}
