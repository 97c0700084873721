/*
 * Spawns an item, either the configured Item or a random one drawn with Filter and the trait
 * masks, then shows a popup announcing it and waits for the popup to be dismissed. With a spawn
 * point, the item goes onto that point and the popup is anchored to the spawned node. Without one,
 * MoM_ItemManager places the item and the popup is unanchored at Pivot. Dismissal, and every case
 * where nothing is spawned, goes through OnProgress, which records the message, hides the popup,
 * finishes and sends NEXT.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    public class SpawnItem : SpawnItemBase
    {
        public FENVIBEX.Common.PopupPlacement.PopupCenterOn Pivot;
        public MoM_LocalizationPacket Message = new MoM_LocalizationPacket();

        /// <summary>
        /// Node created by the last spawn. GetStyle and GetPlacement read it, so it must be set
        /// before they are called.
        /// </summary>
        MoM_NodeBase _nodeSource;

        public override void OnEnter()
        {
            ItemModel item = null;
            if(Item == null)
            {
                item = MoM_ItemManager.GetRandomItem(Filter, RequiredTraits, ExcludeTraits);
            }
            else
            {
                 item = Item;
            }
            
            if (item != null)
            {
                GameObject go;
                if(SpawnPoint != null)
                {
                    // If the assigned spawn point object has no MoM_SpawnPoint component, nothing
                    // is spawned and the action moves on straight away.
                    var point = SpawnPoint.GetComponent<MoM_SpawnPoint>();
                    if(point != null)
                    {
                        _nodeSource = MoM_ItemManager.SpawnItemOnSpawnPoint(point, item);
                        Message.LocalizedValue = Message.ResolveLocalization(out go);
                        MessageViewManager.ShowNormal(Message, GetStyle(), GetPlacement(), OnProgress);
                    }
                    else
                    {
                        OnProgress();
                    }
                }
                else
                {
                    _nodeSource = MoM_ItemManager.SpawnItem(item);
                    Message.LocalizedValue = Message.ResolveLocalization(out go);
                    MessageViewManager.ShowNormal(Message, GetStyle(), new FENVIBEX.Common.PopupPlacement(false, Pivot, Vector3.zero), OnProgress);
                }
                
            }
            else
            {
                OnProgress();
            }
        }

        public override void Reset()
        {
            _nodeSource = null;
            Message = new MoM_LocalizationPacket();
            base.Reset();
        }

        public override string ErrorCheck()
        {
            string error = null;
            // Besides the packet's own validity check, no insert may use the RandomMonster or
            // RandomItem filter.
            if (!Message.IsValid(out error))
                return error;

            for(int i = 0; i < Message.Inserts.Length; ++i)
            {
                if(Message.Inserts[i] != null)
                {
                    if (Message.Inserts[i].Filter == LocalizationFilterType.RandomMonster)
                        return "Cannot spawn new random monster in SpawnItem action";
                    if (Message.Inserts[i].Filter == LocalizationFilterType.RandomItem)
                        return "Cannot spawn additional items in SpawnItem action";
                }
            }                
            
            return base.ErrorCheck();
        }

        void OnProgress()
        {
            // The message is recorded at dismissal rather than when it is shown. It is also
            // recorded on the paths where nothing was spawned.
            if (Message != null)
                MoM_MasterMessageCache.AddMessage(GameData.Round, Message);

            MessageViewManager.Hide();
            Finish();
            if (Fsm != null)
                Fsm.Event("NEXT");
        }

        protected FENVIBEX.Common.PopupStyle GetStyle()
        {
            var item = _nodeSource;
            if (item != null)
            {
                // The popup shows the sprite from the spawned node's SpriteRenderer. With no node,
                // a default style is used.
                return new FENVIBEX.Common.PopupStyle(item.gameObject.GetComponent<SpriteRenderer>().sprite);
            }
            else
            {
                return new FENVIBEX.Common.PopupStyle();
            }
        }

        protected FENVIBEX.Common.PopupPlacement GetPlacement()
        {
            if (_nodeSource != null && _nodeSource.gameObject != null)
            {
                return new FENVIBEX.Common.PopupPlacement(true, Pivot, _nodeSource.gameObject.transform.position);
            }
            else
            {
                return new FENVIBEX.Common.PopupPlacement(false, Pivot, Vector3.zero);
            }
        }

        
    }

}
