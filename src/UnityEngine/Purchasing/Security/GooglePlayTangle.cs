using System;
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        /// <summary>
        /// Decoded from base64 once, when the class is first used, not on each call.
        /// </summary>
        private static byte[] data = Convert.FromBase64String("DQsQAM0JvaGno7/LdXH/vpt54ObXKc59WR71Ki+xt5GZISTtqsVkv6QnKSYWpCcsJKQnJya62h+INuZRtSF/senEfEl3I+xo+OzMGNORZrsWpCcEFisgLwygbqDRKycnJyMmJT0Eum8om4+neJAAF6rNmSuM65nODVIDByXrJxRnxs3wDSnUEexSu0bYW8RdjOWsBZF4xXt+XLSO7UwK8Ys5GCE/7IEA4SNrc7IktRxHLQPHHo+GrtfHU+MF+SjpcfZveVCgCFpynLWM+jsMD/cPONSJUlEaDUYp6H1eHJdrGgy47P7rpQvk0zjLLdwCVh8Kpn//MuazpLsJFTqulEFRalYzfkRktDCq7inej25tdTkOFcgyUjkZnRMzWAqrDSQlJyYn");
        private static int[] order = new int[] { 13,3,3,9,13,12,8,11,11,9,13,12,13,13,14 };
        private static int key = 38;
        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
        	if (!IsPopulated) {
        		return null;
        	}
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
