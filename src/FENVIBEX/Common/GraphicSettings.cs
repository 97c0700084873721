/*
 * Reads and applies display settings (resolution, fullscreen, quality level and vsync) and keeps
 * each in FENVIBEXPlayerPrefs under the PREF_ keys. Every property is static. Getters return the
 * stored value, defaulting from the current screen or the quality list. Setters apply the value
 * through Screen or QualitySettings, save it and log it. Resolutions travel as text of the form "W
 * x H". Initialize fills the shared label lists and falls back to the current resolution when the
 * stored one is not listed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.Common
{
    public class GraphicSettings : SingletonBehaviour<GraphicSettings>
    {
        public const string PREFERENCE_FULLSCREEN = "PREF_FULLSCREEN";
        public const string PREFERENCE_RESOLUTION_WIDTH = "PREF_RESOLUTION_WIDTH";
        public const string PREFERENCE_RESOLUTION_HEIGHT = "PREF_RESOLUTION_HEIGHT";
        public const string PREFERENCE_QUALITY = "PREF_QUALITY";
        public const string PREFERENCE_V_SYNC = "PREF_V_SYNC";

        /// <summary>
        /// These lists are static, so they are shared by all instances, and each Initialize adds to
        /// them.
        /// </summary>
        protected static List<string> _resolutionLabels = new List<string> { };
        /// <summary>
        /// Position of the active resolution in _resolutionLabels, or -1 when the label is not in
        /// the list.
        /// </summary>
        protected static int _resolutionIndex = 0;
        protected static List<string> _qualityLabels = new List<string> { };
        
        public static string Resolution
        {
            get
            {
                int prefWidth = FENVIBEXPlayerPrefs.GetInt(PREFERENCE_RESOLUTION_WIDTH, Screen.currentResolution.width);
                int prefHeight = FENVIBEXPlayerPrefs.GetInt(PREFERENCE_RESOLUTION_HEIGHT, Screen.currentResolution.height);
                string pref = FormattedResolution(prefWidth, prefHeight);
                return pref;
            }
            set
            {
                // For "1280 x 720", splitting on 'x' gives "1280 " and " 720", and trimming with
                // an empty array strips the whitespace before parsing. Text with no 'x' or with
                // non-digits throws here.
                int width = int.Parse(value.Split('x')[0].TrimEnd(Array.Empty<char>()));
                int height = int.Parse(value.Split('x')[1].TrimStart(Array.Empty<char>()));
                FENVIBEXPlayerPrefs.SetInt(PREFERENCE_RESOLUTION_WIDTH, width);
                FENVIBEXPlayerPrefs.SetInt(PREFERENCE_RESOLUTION_HEIGHT, height);
                // A size other than the monitor's current resolution switches to windowed first,
                // so SetResolution below reads the fullscreen preference as false.
                if(width != Screen.currentResolution.width || height != Screen.currentResolution.height)
                {
                    Fullscreen = false;
                }
                Screen.SetResolution(width, height, Fullscreen);
                _resolutionIndex = _resolutionLabels.IndexOf(value);
                Debug.LogFormat("Setting Resolution to {0} x {1}", width, height);
            }
        }

        public static bool Fullscreen
        {
            get
            {
                bool fullscreen = FENVIBEXPlayerPrefs.GetBool(PREFERENCE_FULLSCREEN, true);
                return fullscreen;
            }
            set
            {
                // Runs when the requested mode differs from either the live screen or the saved
                // preference, so a mismatch between those two is also corrected.
                if(value != Screen.fullScreen || value != FENVIBEXPlayerPrefs.GetBool(PREFERENCE_FULLSCREEN, true))
                {
                    if(value) // entering fullscreen, need to reset the resolution
                    {
                        int width = Screen.currentResolution.width;
                        int height = Screen.currentResolution.height;
                        // The width and height here equal the current resolution, so the
                        // Resolution setter does not turn fullscreen back off. It does read the
                        // old fullscreen preference, which is only saved further down.
                        Resolution = FormattedResolution(width, height);
                    }
                    Screen.fullScreen = value;
                    Screen.fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
                    FENVIBEXPlayerPrefs.SetBool(PREFERENCE_FULLSCREEN, value);
                    Debug.LogFormat("Setting Display mode to {0}", value ? "Fullscreen" : "Windowed");
                }
            }
        }

        public static int Quality
        {
            get
            {
                // Defaults to the last entry in QualitySettings.names.
                int pref = FENVIBEXPlayerPrefs.GetInt(PREFERENCE_QUALITY, QualitySettings.names.Length - 1);
                return pref;
            }
            set
            {
                // value must be a valid index into QualitySettings.names, since the log line
                // indexes it.
                QualitySettings.SetQualityLevel(value);
                FENVIBEXPlayerPrefs.SetInt(PREFERENCE_QUALITY, value);
                Debug.LogFormat("Setting QualityLevel to {0}", QualitySettings.names[value]);
            }
        }

        public static bool VSync
        {
            get
            {
                bool pref = FENVIBEXPlayerPrefs.GetBool(PREFERENCE_V_SYNC, true);
                return pref;
            }
            set
            {
                // true syncs on every vertical blank (count 1); false turns syncing off.
                QualitySettings.vSyncCount = value ? 1 : 0;
                FENVIBEXPlayerPrefs.SetBool(PREFERENCE_V_SYNC, value);
                Debug.LogFormat("{0} VSync Count", value ? "Enabling" : "Disabling" );
            }
        }

        public static List<string> ResolutionLabels
        {
            get
            {
                return _resolutionLabels;
            }
        }

        public static List<string> LocalizedQualityLabels
        {
            get
            {
                List<string> localizedLabels = new List<string>();
                foreach(string labelName in _qualityLabels)
                {
                    // Each quality name becomes a lookup key, such as "UI_HIGH" for "High".
                    localizedLabels.Add(Localization.Get("UI_" + labelName.ToUpper(), true));
                }
                return localizedLabels;
            }
        }

        public static int QualityCount
        {
            get
            {
                return QualitySettings.names.Length;
            }
        }

        protected override void Initialize()
        {
            InitializeResolutions();
            InitializeQualityLevels();
        }

        public static string FormattedResolution(int width, int height)
        {
            return string.Format("{0} x {1}", width, height);
        }

        public static string FormattedResolution(Resolution resolution)
        {
            // Drops the text from the first '@' onward, then the trailing whitespace, so "1920 x
            // 1080 @ 60Hz" becomes "1920 x 1080".
            return resolution.ToString().Split('@')[0].TrimEnd(Array.Empty<char>());
        }

        void InitializeResolutions()
        {
            foreach(Resolution res in Screen.resolutions)
            {
                _resolutionLabels.AddUniqueItem(res.ToString().Split('@')[0].TrimEnd(Array.Empty<char>()));
            }
            // Looks up the saved or default resolution text; if it is missing from the list, the
            // current resolution is applied and saved.
            _resolutionIndex = _resolutionLabels.IndexOf(Resolution);
            if(_resolutionIndex < 0)
            {
                Resolution = FormattedResolution(Screen.currentResolution.width, Screen.currentResolution.height);
            }
        }

        void InitializeQualityLevels()
        {
            foreach(string label in QualitySettings.names)
            {
                _qualityLabels.AddUniqueItem(label);
            }
        }
    }
}
