/*
 * Derives from the shared camera controller without adding or overriding anything.
 */
namespace FENVIBEX.MoM
{
    public class MoM_CameraController : FENVIBEX.Common.CameraController
    {
    }
}
