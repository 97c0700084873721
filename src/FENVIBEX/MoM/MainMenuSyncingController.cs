using UnityEngine;
using FENVIBEX.Core.CloudSave;
using FENVIBEX.JIME.CloudSave;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Holds the syncing panels and cloud dialogs for the main menu, reachable through a static
    /// instance.
    /// </summary>
    public class MainMenuSyncingController : SingletonBehaviour<MainMenuSyncingController>
    {
        #region Static Variables

        private static MainMenuSyncingController s_instance;

        #endregion

        #region Static Properties

        public static bool IsInitialized { get { return SingletonBehaviour<MainMenuSyncingController>.s_initialized; } }

        /// <summary>
        /// NOTE: DO NOT USE AWAKE WITH THIS SINGLETON CLASS.
        /// Since Awake() is the standard initialization function, we want others not to use it to avoid conflicts with
        /// SingletonBehaviour. This also guarantees everything is finished before continuing in the initialization.
        /// </summary>
        protected override void Initialize()
        {
            // The instance is set only when SingletonBehaviour calls Initialize, so Instance is
            // null until then and callers should check IsInitialized.
            s_instance = this;
        }

        /// <summary>
        /// Gets the singleton instance of the main menu syncing controller.
        /// </summary>
        public static MainMenuSyncingController Instance
        {
            get
            {
                return s_instance;
            }
        }

        #endregion

        #region Inspector Variables
		
        [Header("GalterixConnect")]
        [SerializeField]
        public UIPanel PanelGalterixConnectSyncing;
        [SerializeField]
        public UIPanel PanelGalterixConnectSyncFailed;

		public UIUnableToSync UnableToSyncDialog;
		public UINoConnection GalterixConnectNoConnection;
		public UISaveSlotConflict SaveSlotConflictDialog;

		public TweenAlpha SyncingTween;
		public TweenAlpha SyncingFailedTween;

        #endregion

        #region Other Public Variables

        /// <summary>
        /// This is a plain field that can be set from outside; the main menu reads its syncing
        /// state from the cloud save controller, not from here.
        /// </summary>
        public bool IsSyncing = false;

        #endregion
        
        #region Public Actions

        public void HideSyncPanel() {
            Debug.Log("HideSyncPanel()");
            PanelGalterixConnectSyncing.gameObject.SetActive(false);
        }

        #endregion
    }
}
