/*
 * Derives from the shared cutscene audio class without adding or overriding anything.
 */
namespace FENVIBEX.MoM
{
    public class MoM_CutsceneAudio : FENVIBEX.Common.CutsceneAudio
    {
    }
}
