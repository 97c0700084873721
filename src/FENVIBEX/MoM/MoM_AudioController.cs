/*
 * Audio controller that, after the base initialization, loads every looping track and sound effect
 * from Resources. Each LoopID and SoundID member except the one with value 0 names a clip folder
 * and a file prefix. Its description gives how many numbered clips it has.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_AudioController : AudioController
    {
        #region Unity Lifecycle Methods

        protected override void Initialize()
        {
            base.Initialize();

            LoadLoopTracks();
            LoadEffects();
        }

        public static void StopAmbient()
        {
            if (s_instance != null)
            {
                AudioController.StopBG();
            }
        }
        #endregion

        private void LoadLoopTracks()
        {
            // Casting the loop counter assumes the enum values run contiguously from 0. Each
            // member's name must contain '_' and its description must parse as an integer, or the
            // conversion or string calls throw.
            for(int i = 1; i < System.Enum.GetNames(typeof(LoopID)).Length; ++i) {
                int count = System.Convert.ToInt32(((LoopID)i).GetDescription()); 
                string str = ((LoopID)i).ToString(); 
                string rootPath = str.Remove(str.LastIndexOf('_'));

                // Loads every numbered clip of the loop
                for(int key = 0; key < count; ++key) {
                    string typeSubset = str.Substring(str.LastIndexOf('_') + 1);
                    // Keys reserve 100 slots per member: member 2 with three clips gets keys 200,
                    // 201 and 202. A 101st clip would collide with the next member's first key.
                    int bgmKey = (i * 100) + key;
                    string clipPath = "Audio/Loop/" + rootPath + "/" + typeSubset + "_";
                        
                    // File numbers are 1-based and padded to two digits, so a member named A_B
                    // gives Audio/Loop/A/B_01 for key 0 and B_10 for key 9. Resources.Load returns
                    // null for a missing clip, and that null is passed on.
                    if(key < 9) {
                        clipPath = clipPath + "0" + (key + 1).ToString();
                    } else {
                        clipPath += (key + 1).ToString();
                    }
                    AddAudioLoopClip(bgmKey, (AudioClip)Resources.Load(clipPath));
                }
            }
        }

        private void LoadEffects()
        {
            // Mirrors LoadLoopTracks for SoundID, reading from Audio/Single and registering the
            // clips as effects.
            for(int i = 1; i < System.Enum.GetNames(typeof(SoundID)).Length; ++i)
            {
                int count = System.Convert.ToInt32(((SoundID)i).GetDescription());
                string str = ((SoundID)i).ToString();
                string rootPath = str.Remove(str.LastIndexOf('_'));

                for(int key = 0; key < count; ++key)
                {
                    string typeSubset = str.Substring(str.LastIndexOf('_') + 1);
                    int sfxKey = (i * 100) + key;
                    string clipPath = "Audio/Single/" + rootPath + "/" + typeSubset + "_";
                        
                    if(key < 9) {
                        clipPath = clipPath + "0" + (key + 1).ToString();
                    } else {
                        clipPath += (key + 1).ToString();
                    }
                    AddAudioFxClip(sfxKey, (AudioClip)Resources.Load(clipPath));
                }
            }
        }
    }
}
