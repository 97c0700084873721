/*
 * Wraps the base AddMessage, passing 1 as the third argument during the Mythos phase and 0
 * otherwise.
 */
namespace FENVIBEX.MoM
{
	public class MoM_MasterMessageCache : MasterMessageCache
	{
		public static void AddMessage(int turn, string key)
		{
			AddMessage(key, turn, GameController.CurrentPhase == GamePhase.Mythos ? 1 : 0);
		}

		public static void AddMessage(int turn, MoM_LocalizationPacket message)
		{
			AddMessage(message, turn, GameController.CurrentPhase == GamePhase.Mythos ? 1 : 0);
		}
	}
}
