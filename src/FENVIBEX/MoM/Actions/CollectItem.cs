/*
 * A PlayMaker action that passes the MoM_NodeItem component of the given game object to the shared
 * item manager and then finishes, skipping the add when no object is set.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class CollectItem : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent(typeof(MoM_NodeItem))]
		[Tooltip("The item to add to the item manager")]
		public FsmGameObject Item;
	
		public override void OnEnter()
		{
			if (Item != null && Item.Value != null)
			{
				Manager<MoM_NodeItem>.AddItem(Item.GetComponent<MoM_NodeItem>());
			}
			Finish();
		}
	}
}
