using System;

namespace TorsaNix.Network.RestApi
{
	/// <summary>
	/// Will receive all error from api when we try to remove an award
	/// </summary>
	[Serializable]
	public class ApiResponseRemoveAwardError : ApiResponseError
	{
		/// <summary>
		/// The two arrays separate the rejected award ids by reason.
		/// </summary>
		public Details error_details;

		[Serializable]
		public class Details
		{
			public string[]   not_owned_awards;
			public string[]   invalid_awards;
		}
	}
}
