/*
 * Initialize does no work of its own; it awaits an already completed task and returns.
 */
using System.Threading.Tasks;

namespace FENVIBEX.MoM
{
	public static class FENVIBEXAnalytics
	{
		public static async void Initialize()
		{
			await Task.CompletedTask;
		}
	}
}
