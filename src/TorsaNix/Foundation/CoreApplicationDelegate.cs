/*
 * Unity component that owns an optional in-game log console and a set of debug tabs shown inside
 * the community hub. Awake creates the console when the parameters enable it. Each frame, Update
 * drains queued log messages and watches for a five-tap gesture in the top-right corner that shows
 * or hides the debug tabs. Focus and pause events feed a single active flag, which records the
 * first activation as the boot. Subclasses extend it by overriding Start, OnApplicationQuit and
 * the AddCommunityHubDebugContents hook.
 */
#define NORDADEX_LOG_TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using TorsaNix.UserInterface;
using TorsaNix.Utils;
using UnityEngine;
using System.Collections;

namespace TorsaNix.Foundation
{
    public class CoreApplicationDelegate : MonoBehaviour
    {
        private const string _documentation = "<b><color=#ffdc00ff>/!\\</color></b> You should subclass <b>CoreApplicationDelegate</b> and replace this component <b><color=#ffdc00ff>/!\\</color></b>";

        #region Private Attributes

        private const string _kModuleName = "CoreApplicationDelegate";

        /// <summary>
        /// Every read goes through ?. and ?? false, so a missing parameters object turns off both
        /// the console and the tap gesture.
        /// </summary>
        public DebugToolsParameters debugToolsParameters;

        private bool _booted;
        private bool _isApplicationActive;
        private DateTime _debugToolsFirstClickStartTime = DateTime.Now;
        private int _debugToolsClickCount;

        /// <summary>
        /// Also serves as the display flag: non-null means these contents are currently added to
        /// the hub.
        /// </summary>
        private List<CommunityHubContent> _communityHubDebugContents;
        private ConsoleContent _consoleContent;

        public Console Console { get; private set; }

        #endregion

        #region Unity Lifecycle

        private void Awake()
        {
            // The console is created only here, so when it is disabled Console stays null and the
            // ?. calls in Update and OnApplicationQuit do nothing.
            if (debugToolsParameters?.enableConsole ?? false)
            {
                Console = new Console(debugToolsParameters.consoleSize);
                Console.StartListening();
            }
        }

        protected virtual void Start()
        {
            _IsApplicationActive = true;
        }

        private void Update()
        {
            // Moves log messages queued from other threads onto the main thread, once per frame.
            Console?.HandleThreadedLogMessages();

            DetectDebugToolsActivationToggle();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            GalterixLogger.Info(_kModuleName, string.Format("OnApplicationFocus hasFocus:{0}", hasFocus));
            _IsApplicationActive = hasFocus;
        }

        private void OnApplicationPause(bool pause)
        {
            GalterixLogger.Info(_kModuleName, string.Format("OnApplicationPause pause:{0}", pause));
            _IsApplicationActive = !pause;
        }

        private bool _IsApplicationActive
        {
            get { return _isApplicationActive; }
            set
            {
                // The setter only acts on a change, so repeated focus or pause events carrying the
                // same value are ignored.
                if (_isApplicationActive == value)
                    return;

                _isApplicationActive = value;
                if (_isApplicationActive)
                {
                    GalterixLogger.Info(_kModuleName, string.Format("Set IsApplicationActive booted:{0}", _booted));
                    // _booted becomes true on the first activation and stays true from then on.
                    if (_booted && CoreApplication.Instance.Preferences.IsDesktop)
                        return;

                    _booted = true;
                }
                else
                {
                    if (CoreApplication.Instance.Preferences.IsDesktop)
                        return;
                }
            }
        }

        protected virtual void OnApplicationQuit()
        {
            Console?.StopListening();
        }

        #endregion

        #region Public Methods

        #region Console

        private void DetectDebugToolsActivationToggle()
        {
            if (!(debugToolsParameters?.useStandardActivation ?? false))
                return;

            if (Input.GetMouseButtonDown(0))
            {
                Vector3 mousePosition = Input.mousePosition;
                // Only taps beyond 80% of the width and 80% of the height count. On a 1000x800
                // screen that means x above 800 and y above 640.
                if (mousePosition.x / Screen.width > 0.8f && mousePosition.y / Screen.height > 0.8f)
                {
                    // A tap more than 1000 ms after the first tap of a series starts a new series.
                    // Five taps that all fall within one second of the first one toggle the tabs,
                    // then the count resets.
                    if ((DateTime.Now - _debugToolsFirstClickStartTime).TotalMilliseconds > 1000.0)
                        _debugToolsClickCount = 0;

                    if (_debugToolsClickCount == 0)
                        _debugToolsFirstClickStartTime = DateTime.Now;

                    _debugToolsClickCount++;

                    if (_debugToolsClickCount >= 5)
                    {
                        _debugToolsClickCount = 0;
                        ToggleCommunityHubDebugContent();
                    }
                }
            }
        }

        #endregion

        public bool IsCommunityHubDebugContentDisplayed
        {
            get { return _communityHubDebugContents != null; }
        }

        private void CreateCommunityHubDebugContents()
        {
            // The console tab is added first, then subclasses append their own tabs through the
            // hook.
            _communityHubDebugContents = new List<CommunityHubContent>();
            if (debugToolsParameters?.enableConsole ?? false)
            {
                _consoleContent = new ConsoleContent();
                _communityHubDebugContents.Add(_consoleContent);
            }

            AddCommunityHubDebugContents(_communityHubDebugContents);
        }

        protected virtual void AddCommunityHubDebugContents(List<CommunityHubContent> communityHubDebugContents)
        {
        }

        public void DisplayConsoleContent()
        {
            // Runs on CoreApplication's coroutine runner, not on this component.
            CoreApplication.Instance.StartCoroutine(_DisplayConsoleContent());
        }

        private IEnumerator _DisplayConsoleContent()
        {
            if (debugToolsParameters?.enableConsole ?? false)
            {
                var coreApplication = CoreApplication.Instance;
                coreApplication.CoreApplicationDelegate.DisplayCommunityHubDebugContent();

                // Selecting the console tab waits one frame, until after the contents have been
                // added to the hub.
                yield return null;

                coreApplication.CommunityHub.CommunityHubLayout.SelectTabContent(_consoleContent);
            }
        }

        public void ToggleCommunityHubDebugContent()
        {
            if (IsCommunityHubDebugContentDisplayed)
                HideCommunityHubDebugContent();
            else
                DisplayCommunityHubDebugContent();
        }

        public void DisplayCommunityHubDebugContent()
        {
            if (IsCommunityHubDebugContentDisplayed)
                return;

            // Assigning the list here makes IsCommunityHubDebugContentDisplayed true. The hub is
            // launched if needed, so AddContent has a hub to add to.
            CreateCommunityHubDebugContents();
            if (!CoreApplication.Instance.CommunityHubLauncher.IsCommunityHubLaunched)
                CoreApplication.Instance.CommunityHubLauncher.LaunchCommunityHub();

            var communityHub = CoreApplication.Instance.CommunityHub;
            foreach (var content in _communityHubDebugContents)
            {
                communityHub.AddContent(content);
            }
        }

        public void HideCommunityHubDebugContent()
        {
            if (!IsCommunityHubDebugContentDisplayed)
                return;

            var communityHub = CoreApplication.Instance.CommunityHub;
            foreach (var content in _communityHubDebugContents)
            {
                communityHub.RemoveContent(content);
            }

            // Clearing both fields marks the tabs as hidden, and the next display builds new
            // content objects.
            _consoleContent = null;
            _communityHubDebugContents = null;
        }

        public static void RevealInFinder(string path)
        {
            // Replaces forward slashes with backslashes for Explorer, whose /select switch
            // highlights the file in its folder. For example, "C:/logs/a.txt" becomes
            // "C:\logs\a.txt".
            string fullPath = path.Replace(@"/", @"\");
            Process.Start("explorer.exe", @"/select,""" + fullPath + @"""");
        }

        #endregion
    }
}
