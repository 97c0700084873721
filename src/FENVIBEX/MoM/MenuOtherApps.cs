/*
 * Panel for other apps that loads each child StoreItem's small image when shown, assigns it to the
 * item's UITexture, and unloads those images on Hide.
 */
using UnityEngine;
using System.Collections;

using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MenuOtherApps : MonoBehaviour
	{
		public void Show() {
			gameObject.SetActive( true );
			AudioController.PlaySound( SoundID.UI_Button1 );
			StartCoroutine( CoroutineShow() );
		}
		public void Hide() {
			gameObject.SetActive( false );
			AudioController.PlaySound( SoundID.UI_Button1 );
			
			StoreItem[] storeItemComps = GetComponentsInChildren<StoreItem>(true);
			if ( storeItemComps != null ) {
				for (int i = 0; i < storeItemComps.Length; i++) {
					storeItemComps[i].SmallImage.Unload();
				}
			}
		}

		IEnumerator CoroutineShow() {
			StoreItem[] storeItemComps = GetComponentsInChildren<StoreItem>(true);
			if ( storeItemComps != null ) {
				
				// Load all the images...
				for (int i = 0; i < storeItemComps.Length; i++) {
					// Every image but the last is loaded in parallel and only the last is awaited.
					// With three items, loads 0 and 1 start, then the coroutine waits on item 2
					// before assigning textures, so earlier loads may still be running.
					if( i+1 < storeItemComps.Length ) {
						StartCoroutine( storeItemComps[i].SmallImage.LoadAsync() );
					} else {
						yield return storeItemComps[i].SmallImage.LoadAsync();
					}
				}
				for (int i = 0; i < storeItemComps.Length; i++) {
					UITexture uiTexture = storeItemComps[i].GetComponent<UITexture>();
					if( uiTexture != null ) {
						uiTexture.mainTexture = storeItemComps[i].SmallImage.Asset;
					}
				}
			}
		}
	}
}
