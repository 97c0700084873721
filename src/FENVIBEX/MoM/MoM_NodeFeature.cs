/*
 * Adds nothing to MoM_NodeBase; the item and monster nodes derive from it.
 */
namespace FENVIBEX.MoM
{
    public class MoM_NodeFeature : MoM_NodeBase
    {
    }
}
