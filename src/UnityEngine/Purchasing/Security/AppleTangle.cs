using System;
namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        /// <summary>
        /// The string is decoded from base64 once, at class initialization; a malformed string
        /// would throw a FormatException there and leave the type unusable through a
        /// TypeInitializationException.
        /// </summary>
        private static byte[] data = Convert.FromBase64String("zcLNx8XQzcvKhOXR0MzL1s3Q3ZWXkv6UxpWvlK2ip/Ggorem8feVtxpQ1z9KdsCrb93rkHwGml3cW89soaSnJqWrpJQmpa6mJqWlpEA1Da3dhMXX19HJwdeExcfHwdTQxcrHwYBGT3UT1Hur4UWDblXJ3ElDEbOz1MjBhPbLy9CE5+WUurOplJKUkJarOZlXj+2MvmxaahEdqn36uHJvmbKUsKKn8aCnt6nl1NTIwYT2y8vQbb3WUfmqcdv7P1aBpx7xK+n5qVXb5Qw8XXVuwjiAz7V0Bx9Av45nu8CRh7Hvsf25FzBTUjg6a/QeZfz0i5QlZ6Ksj6KloaGjpqaUJRK+JReUtaKn8aCut67l1NTIwYTtyseKldTIwYTnwdbQzcLNx8XQzcvKhOXR9sHIzcXKx8GEy8qE0MzN14THwdYMeNqGkW6BcX2rcs9wBoCHtVMFCH2S22Uj8X0DPR2W5l98cdU62gX2yMGE7crHipWClICip/Ggr7e55dTelCal0pSqoqfxuaulpVugoKempRO/GTfmgLaOY6u5Euk4+sds7ySzlCagH5QmpwcEp6alpqalppSpoq1kx5fTU56jiPJPfquFqn4e173rEaKUq6Kn8bm3paVboKGUp6WlW5S5oqfxuaqgsqCwj3TN4zDSrVpQzykmpaSirY4i7CJTx8ChpZQlVpSOotDMy9bN0N2VspSwoqfxoKe3qeXUysCEx8vKwM3QzcvK14TLwoTR18ExOt6oAOMv/3Cyk5dvYKvparDNdZI96IncE0koP3hX0z9W0nbTlOtlDwfVNuP38WULi+UXXF9H1GlCB+gVlPxI/qCWKMwXK7l6wddbw/rBGMMrrBCEU28IiITL1BKbpZQoE+drxsjBhNfQxcrAxdbAhNDB1snXhMW7NX+64/RPoUn63SCJT5IG8+jxSCSwj3TN4zDSrVpQzymK5AJT4+nbL70tel3vyFGjD4aUpky8mlz0rXejSNmdJy/3hHecYBUbPuuuz1uPWNbFx9DNx8GE19DF0MHJwcrQ14qU4dq76M/0MuUtYNDGr7Qn5SOXLiWE5+WUJqWGlKmirY4i7CJTqaWlpdPTisXU1MjBisfLyYvF1NTIwcfFhMvChNDMwYTQzMHKhMXU1MjNx8Ws+pQmpbWip/G5hKAmpayUJqWglLshJyG/PZnjk1YNP+QqiHAVNLZ87XzSO5ewwQXTMG2JpqelpKUHJqX9A6Gt2LPk8rW60HcTL4ef4wdxy44i7CJTqaWloaGklMaVr5StoqfxhMXKwITHwdbQzcLNx8XQzcvKhNSsj6KloaGjpqWyuszQ0NTXnouL09DNws3HxdDBhMbdhMXK3YTUxdbQqaKtjiLsIlOppaWhoaSnJqWlpPiClICip/Ggr7e55dTUyMGE58HW0JmCw4Qul85TqSZrek8Hi133zv/AkZaVkJSXkv6zqZeRlJaUnZaVkJQr1yXEYr//rYs2Flzg7FTEnDqxUYrkAlPj6dus+pS7oqfxuYegvJSyoKK3pvH3lbeUtaKn8aCut67l1NQRnglQq6qkNq8VhbKK0HGYqX/GsoiEx8HW0M3CzcfF0MGE1MvIzcfd9A4ucX5AWHSto5MU0dGF");
        private static int[] order = new int[] { 11,8,50,14,40,53,6,22,12,19,17,20,37,19,40,38,54,58,40,28,59,59,57,29,30,34,53,43,40,48,30,53,59,42,38,59,54,51,46,46,40,54,54,54,49,54,52,51,54,59,52,51,58,56,57,55,56,58,58,59,60 };
        private static int key = 164;
        /// <summary>
        /// Data checks this readonly flag first; since it is true, the null branch is skipped.
        /// </summary>
        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
        	if (!IsPopulated) {
        		return null;
        	}
        	return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
