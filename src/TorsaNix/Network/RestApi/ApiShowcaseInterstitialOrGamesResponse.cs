/*
 * JsonUtility-ready shape of an API reply whose data holds an array of showcase product banners.
 */
using System;

namespace TorsaNix.Network.RestApi
{
	[Serializable]
	public class ApiShowcaseInterstitialOrGamesResponse
	{
		[Serializable]
		public class Data
		{
			public ShowcaseProductGetBannerData[] products;
		}

		public int status;
		public bool error;
		public Data data;
	}
}
