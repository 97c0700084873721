using System;

namespace FENVIBEX.Common
{
	/// <summary>A product's store identifiers; only the Steam one is consulted.</summary>
	[Serializable]
	public class IAPSKU
	{
		public string Steam;
	}
}
