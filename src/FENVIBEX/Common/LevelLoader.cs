/*
 * Loads scenes in coroutines and keeps a static flag that is true while a load is in progress, so
 * any code can ask whether a level is loading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using WellFired;

namespace FENVIBEX.Common
{
    public class LevelLoader : SingletonBehaviour<LevelLoader>
    {
        public delegate void SceneLoadFinishedDelegate();


        static bool s_isLoadingLevel;
        public static bool IsLoadingLevel
        {
            get { return s_isLoadingLevel; }
        }

        
        protected override void Initialize()
        {
        }
        
        /// <summary>
        /// Sets the flag, waits half a second of scaled game time, then replaces all loaded scenes
        /// with levelToLoad. The flag is cleared before callbackFinished runs, so the callback sees
        /// IsLoadingLevel as false.
        /// </summary>
        protected IEnumerator CoroutineLoadScene( string levelToLoad, bool showTransition, SceneLoadFinishedDelegate callbackFinished )
        {
            s_isLoadingLevel = true;
            yield return new WaitForSeconds( 0.5f );
            yield return SceneManager.LoadSceneAsync(levelToLoad);
            s_isLoadingLevel = false;
            if (callbackFinished != null) callbackFinished();
        }

        /// <summary>
        /// Adds the scene on top of the scenes already loaded, with no delay and no completion
        /// callback.
        /// </summary>
        protected IEnumerator CoroutineAdditiveLoadScene( string levelToLoad )
        {
            s_isLoadingLevel = true;
            yield return SceneManager.LoadSceneAsync(levelToLoad, LoadSceneMode.Additive);
            s_isLoadingLevel = false;
        }
    }
}
