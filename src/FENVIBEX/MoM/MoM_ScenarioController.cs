/*
 * Starts the scenario by sending BEGIN SCENARIO to the PlayMaker FSM on the same GameObject, found
 * during singleton initialization.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_ScenarioController : SingletonBehaviour<MoM_ScenarioController>
	{
		PlayMakerFSM _storyFsm;

		public static void StartScenario()
		{
			var sc = Instance as MoM_ScenarioController;
			if (sc != null)
			{
				sc._storyFsm.Fsm.Event("BEGIN SCENARIO");
			}
		}

		protected override void Initialize()
		{
			_storyFsm = GetComponent<PlayMakerFSM>();
		}
	}
}
