/*
 * Calls Hide(true) on the map resolved by the base class, if there is one.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class HideMap : MapActionBase
    {
        protected override void PerformAction()
        {
            if(_map != null) _map.Hide(true);
        }
    }
}
