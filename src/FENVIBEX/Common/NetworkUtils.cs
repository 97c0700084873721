/*
 * Probes network reachability with an HTTP HEAD request and keeps the latest result in a static
 * flag. One probe runs at Start with empty callbacks to set that flag. Other code can start its
 * own probe and receive a success or failure callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;

namespace FENVIBEX.Common
{
    public class NetworkUtils : SingletonBehaviour<NetworkUtils>
    {
        // The probe's address is a setting (MOM_NETWORK_PROBE_URL), on this machine by default.
        static string echoServer { get { return Environment.GetEnvironmentVariable("MOM_NETWORK_PROBE_URL") ?? "http://127.0.0.1:8790/"; } }
        public const int TIMEOUT = 5;
        /// <summary>
        /// Static and public, so every caller shares one result. It stays false until the first
        /// probe finishes.
        /// </summary>
        public static bool _latestNetworkStatus = false;


        private static NetworkUtils s_instance;
        public static NetworkUtils Instance { get { return s_instance; } }
        public bool LatestNetworkStatus { get { return _latestNetworkStatus; } }
        
        #region Public Methods

        public void CheckInternetConnection(int timeout, Action OnSuccess, Action OnFailure)
        {
            StartCoroutine(CoroutineCheckInternetConnection(timeout, OnSuccess, OnFailure));
        }

        /// <summary>
        /// The timeout is in seconds. The status is true only for a response with code 200 and
        /// neither a connection error nor a protocol error; any other code counts as failure.
        /// Exactly one callback runs, after the request is disposed, and neither callback may be
        /// null.
        /// </summary>
        public IEnumerator CoroutineCheckInternetConnection(int timeout, Action OnSuccess, Action OnFailure)
        {
            using (UnityWebRequest request = UnityWebRequest.Head(echoServer))
            {
                request.timeout = timeout;
                yield return request.SendWebRequest();
                _latestNetworkStatus = !(request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError) && request.responseCode == 200;
            }
            if (_latestNetworkStatus)
            {
                OnSuccess();
            }
            else
            {
                OnFailure();
            }
        }

        #endregion // Public Methods

        protected override void Initialize()
        {
            _latestNetworkStatus = false;
            s_instance = this;
        }

        void Start()
        {
            CheckInternetConnection(TIMEOUT, () => { }, () => { });
        }

        // Update is called once per frame
        void Update()
        {
           
        }


        
    }
}
