/*
 * JsonUtility-ready shape of an API reply whose data holds a single showcase product banner.
 */
using System;

namespace TorsaNix.Network.RestApi
{
	[Serializable]
	public class ShowcaseProductGetBannerDataJson
	{
		[Serializable]
		public class Data
		{
			public ShowcaseProductGetBannerData product;
		}
		
		public int 							status;
		public bool 						error;
		public Data 						data;
	}
}
