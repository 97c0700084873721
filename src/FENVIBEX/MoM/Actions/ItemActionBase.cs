/*
 * Base for actions that work on the MoM_NodeItem component of the Item game object. OnEnter
 * resolves and caches that component, then hands control to the subclass's PerformAction.
 */
namespace FENVIBEX.MoM.Actions
{
    public abstract class ItemActionBase : HutongGames.PlayMaker.FsmStateAction
    {
        [HutongGames.PlayMaker.RequiredField()]
        [HutongGames.PlayMaker.CheckForComponent(typeof(MoM_NodeItem))]
        public HutongGames.PlayMaker.FsmGameObject Item;

        protected MoM_NodeItem _item;

        protected abstract void PerformAction();

        public override void OnEnter()
        {
            if(Item == null || Item.Value == null)
            {
                return;
            }

            // Looked up again whenever the Item variable points at a different object.
            if(_item == null || _item.gameObject != Item.Value)
            {
                _item = Item.Value.GetComponent<MoM_NodeItem>();
            }

            // PerformAction is skipped when the object carries no MoM_NodeItem, but Finish still
            // runs.
            if(_item != null)
            {
                PerformAction();
            }

            Finish();
        }
    }
}
