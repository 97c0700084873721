/*
 * Selects an entry in the monster menu, or in the item menu for any other MenuType, and finishes.
 * MenuItem may hold a game object, in which case its MoM_NodeBase is looked up. It may also hold
 * the node component itself, which is cast directly.
 */
using FENVIBEX.Common;
using HutongGames.PlayMaker;
using UnityEngine;

namespace FENVIBEX.MoM.Actions
{
    [ActionCategory("Mansions of Madness")]
    [Note("Auto select an item in one of the in-game menus")]
    public class SelectMenuItem : FsmStateAction
    {
        [RequiredField()]
        [HutongGames.PlayMaker.Tooltip("The variable to select in the menu")]
        public FsmObject MenuItem;
        [HutongGames.PlayMaker.Tooltip("Whether or not to tween the menu")]
        public FsmBool Tween = true;
        [HutongGames.PlayMaker.Tooltip("The menu to select an item in")]
        public MenuType Menu;

        public override void OnEnter()
        {
            if(MenuItem != null)
            {
                MoM_NodeBase tmpNode = null;
                // For a game object without MoM_NodeBase, tmpNode stays null, and the fallback
                // cast of the game object also yields null.
                if(MenuItem.Value is GameObject)
                {
                    tmpNode = (MenuItem.Value as GameObject).GetComponent<MoM_NodeBase>();
                }

                if(Menu == MenuType.Monster)
                {
                    // The as cast gives null when the node is not a MoM_NodeMonster.
                    if(tmpNode != null)
                        MoM_MenuViewManager<MoM_NodeMonster>.Select(tmpNode as MoM_NodeMonster);
                    else 
                        MoM_MenuViewManager<MoM_NodeMonster>.Select(MenuItem.Value as MoM_NodeMonster);
                }
                else
                {
                    // The as cast gives null when the node is not a MoM_NodeItem.
                    if(tmpNode != null)
                        MoM_MenuViewManager<MoM_NodeItem>.Select(tmpNode as MoM_NodeItem);
                    else 
                        MoM_MenuViewManager<MoM_NodeItem>.Select(MenuItem.Value as MoM_NodeItem);
                }
            }

            Finish();
        }
    }
}
