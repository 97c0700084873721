/*
 * Maps a cutscene id, cast to MoM_CutsceneId, to one of three video players held in public fields;
 * any other id gives null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_StandaloneMovieLinks : FENVIBEX.Common.StandaloneMovieLinks
    {
        public VideoPlayer Prologue1;
        public VideoPlayer Epilogue1;
        public VideoPlayer Epilogue2;

        public override VideoPlayer GetVideoPlayer(int Id)
        {

            switch ((MoM_CutsceneId)Id)
            {
                case MoM_CutsceneId.Prologue1:  return Prologue1;
                case MoM_CutsceneId.Epilogue1:  return Epilogue1;
                case MoM_CutsceneId.Epilogue2:  return Epilogue2;

                // Callers must handle null for ids that have no player.
                default: return null;
            }
        }
    }
}
