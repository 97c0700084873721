/*
 * Drives scene changes for starting a game, ending it through a cutscene and quitting to the title
 * screen, as coroutines run on the single loader instance. The static entry points cast Instance
 * to this type and do nothing when the cast fails. Preloading can load the Cutscene scene
 * additively, then waits for the cached "scenarios" asset bundle and additively loads the matching
 * scenario scenes. BeginGame can then play the cutscene, unload the Cutscene scene and start the
 * game. Both exit paths close the message log stream, load TitleScreen, unload database runtime
 * assets and reset the serializer, then free unused assets and force a garbage collection.
 */
using System.Collections;
using AssetBundles;
using FENVIBEX.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENVIBEX.MoM
{
	public class MoM_LevelLoader : LevelLoader
	{
		public static void EndGame(Cutscene cutscene)
		{
			var loader = Instance as MoM_LevelLoader;
			if (loader != null)
			{
				loader.StartCoroutine(loader.CoroutineLoadEndGame(cutscene));
			}
		}

		public static void QuitToTitlescreen()
		{
			var loader = Instance as MoM_LevelLoader;
			if (loader != null)
			{
				loader.StartCoroutine(loader.CoroutineQuitToTitlescreen());
			}
		}

		public static void BeginGame(bool showCutscene, Cutscene cutsceneID)
		{
			var loader = Instance as MoM_LevelLoader;
			if (loader != null)
			{
				loader.StartCoroutine(loader.CoroutineBeginGame(showCutscene, cutsceneID));
			}
		}

		/// <summary>
		/// Pairs with CoroutineBeginGame: when showCutscene is true, BeginGame plays into the
		/// Cutscene scene loaded here and unloads it after playback.
		/// </summary>
		public IEnumerator CoroutinePreloadGame(string sceneToLoad, bool showCutscene, Cutscene cutsceneID)
		{
			if (showCutscene)
			{
				yield return StartCoroutine(CoroutineAdditiveLoadScene("Cutscene"));
				yield return null;
			}

			{
				var cachedScenarios = AssetBundleManager.GetAssetbundleFromCache("scenarios");
				// With no cached bundle, the loading error shows on the first TransitionController
				// found, if any, and no scenario scene loads, but the asset unload and collection
				// below still run.
				if (cachedScenarios == null)
				{
					var controller = FindObjectOfType<TransitionController>();
					if (controller != null)
					{
						controller.DisplayLoadingError();
					}
				}
				else
				{
					// NOTE
					// Wait until the asset bundle is finished being cached.
					//
					// Dev Note
					// This could have also been done using
					//
					//   yield return assetbundle;
					//
					// however that would not prevent the loop from executing during the first
					// execution after the asset bundle was finished. This would mean
					//
					//    loadAssetBundle.assetBundle
					//
					// would return null and a bunch of animations controvers and invalid references
					// would be lost.

					// NOTE
					// Wait until the asset bundle is finished being cached.
					while (!cachedScenarios.isDone)
					{
						yield return null;
					}

					AssetBundle ab = cachedScenarios.assetBundle;

					yield return CoroutineLoadSceneFromAssetbundle(sceneToLoad, ab);

					// Unload(false) frees the bundle but keeps objects already loaded from it, so
					// the scenes just loaded keep their assets.
					ab.Unload(false);
				}
			}

			yield return null;

			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();

			yield return null;
		}

		public IEnumerator CoroutineBeginGame(bool showCutscene, Cutscene cutsceneID)
		{
			if (showCutscene)
			{
				MoM_AudioController.StopAmbient();

				MoM_CutsceneController.HalfTransitionAndPlay(cutsceneID, true);
				while (CutsceneController.CutsceneCompleted == false)
				{
					yield return null;
				}
				SceneManager.UnloadSceneAsync("Cutscene");
			}

			GameController.StartGame();
		}

		IEnumerator CoroutineLoadEndGame(Cutscene cutsceneID)
		{
			MoM_AudioController.StopAmbient();

			// Unlike BeginGame, this path loads the Cutscene scene itself and plays it with a full
			// transition.
			yield return StartCoroutine(CoroutineAdditiveLoadScene("Cutscene"));
			
			MoM_CutsceneController.FullTransitionAndPlay(cutsceneID, false);
			
			while (CutsceneController.CutsceneCompleted == false)
			{
				yield return null;
			}
			
			MasterMessageCache.FlushLogStream();
			MasterMessageCache.CloseLogStream();
			MasterMessageCache.IsLogStreamOpen = false;

			MoM_AudioController.StopAmbient();
			yield return StartCoroutine(CoroutineLoadScene("TitleScreen", true, null));

			yield return null;

			MoMDBManager.DB.UnloadRuntimeAssets();

			GameSerializer.Reset();

			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		IEnumerator CoroutineQuitToTitlescreen()
		{
			MasterMessageCache.FlushLogStream();
			MasterMessageCache.CloseLogStream();
			MasterMessageCache.IsLogStreamOpen = false;

			MoM_AudioController.StopAmbient();
			yield return StartCoroutine(CoroutineLoadScene("TitleScreen", true, null));

			yield return null;

			MoMDBManager.DB.UnloadRuntimeAssets();

			GameSerializer.Reset();

			yield return Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		IEnumerator CoroutineLoadSceneFromAssetbundle(string sceneToLoad, AssetBundle assetBundle)
		{
			// Only a streamed-scene bundle holds scenes. Matching is by substring, so "Town" loads
			// both ".../Town.unity" and ".../Town_Night.unity", one after another in path order.
			if (assetBundle.isStreamedSceneAssetBundle)
			{
				var allScenePaths = assetBundle.GetAllScenePaths();

				for (int i = 0; i < allScenePaths.Length; ++i)
				{
					var scenePath = allScenePaths[i];
					if (scenePath.Contains(sceneToLoad))
					{
						var sceneName = System.IO.Path.GetFileNameWithoutExtension(scenePath);
						yield return CoroutineAdditiveLoadScene(sceneName);
					}
				}
			}
		}
	}
}
