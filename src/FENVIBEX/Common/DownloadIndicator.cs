/*
 * Drives a loading overlay from the asset bundle manager's state, polled each frame in Update. The
 * indicator widget and its tween follow AssetBundleManager.IsBusy. The loading label gives way to
 * the downloading label 13 seconds after Awake. The progress bar mirrors download progress while a
 * bundle loads and the device is reachable. DisplayNeedInternet sets a flag that stops all later
 * Update work and leaves only the no-connection label showing.
 */
using AssetBundles;
using UnityEngine;

namespace FENVIBEX.Common
{
    public class DownloadIndicator : MonoBehaviour
    {
        [SerializeField]
        UIWidget WidgetIndicator = null;

        [SerializeField]
        UITweener Tweener = null;

        [SerializeField]
        GameObject LabelLoading = null;

        [SerializeField]
        GameObject LabelDownloading = null;

        [SerializeField]
        GameObject LabelNoConnection = null;
        
        [SerializeField]
        UIProgressBar ProgressBar = null;

        /// <summary>
        /// Game time after which the loading label is swapped out; set in Awake and pushed far
        /// ahead once the swap is done.
        /// </summary>
        float startTime;
        bool downloadAborted = false;

        void Awake()
        {
            startTime = Time.time + 13f;
        }

        void Update()
        {
            // Once DisplayNeedInternet has run, the overlay stays frozen in its no-connection
            // state.
            if(downloadAborted)
            {
                return;
            }

            bool busy = AssetBundleManager.IsBusy;
            if(WidgetIndicator != null)
            {
                WidgetIndicator.alpha = busy ? 1f : 0f;
            }
            if(Tweener != null)
            {
                Tweener.enabled = busy;
            }

            if(Time.time > startTime)
            {
                if(LabelLoading != null)
                {
                    LabelLoading.SetActive(false);
                }
                if(LabelDownloading != null)
                {
                    LabelDownloading.SetActive(true);
                }
                startTime += 999f; // ensures LabelLoading doesn't get reset to active
            }

            // The bar is only written while its object is active in the hierarchy and reachability
            // is not NotReachable; otherwise it keeps its last value.
            if(HasInternetConnection && AssetBundleManager.IsLoadingAssetBundle() && ProgressBar != null && ProgressBar.gameObject.activeInHierarchy)
            {
                ProgressBar.value = AssetBundleManager.DownloadProgress();
            }
        }

        bool HasInternetConnection
        {
            get
            {
                return Application.internetReachability != NetworkReachability.NotReachable;
            }
        }

        public void DisplayNeedInternet()
        {
            downloadAborted = true;
            if(LabelDownloading != null)
            {
                LabelDownloading.SetActive(false);
            }
            if(LabelNoConnection != null)
            {
                LabelNoConnection.SetActive(true);
            }
            if(LabelLoading != null)
            {
                LabelLoading.SetActive(false);
            }
        }
    }
}
