/*
 * Tints every registered HUD element with the investigator or Mythos colour: SetTint recolours all
 * current items through the manager instance, and items added later get the Mythos colour only
 * during the Mythos phase, otherwise the investigator colour.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_TintManager : Manager<MoM_HUDTinter>
	{
		public Color InvestigatorHUDColor;
		public Color MythosHUDColor;

		public static void SetTint(bool investigatorPhase)
		{
			if (s_instance != null)
			{
				(s_instance as MoM_TintManager).ImplSetTint(investigatorPhase);
			}
		}

		private void ImplSetTint(bool investigatorPhase)
		{
			Color tint = investigatorPhase ? InvestigatorHUDColor : MythosHUDColor;

			for (int i = 0; i < _allItems.Count; ++i)
			{
				if (_allItems[i] != null)
				{
					_allItems[i].Tint = tint;
				}
			}
		}

		protected override void OnItemAdded(MoM_HUDTinter item)
		{
			item.Tint = (GameController.CurrentPhase == GamePhase.Mythos) ? MythosHUDColor : InvestigatorHUDColor;
		}
	}
}
