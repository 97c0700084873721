using System;
namespace UnityEngine.Purchasing.Security {
    public class AppleStoreKitTestTangle
    {
        /// <summary>
        /// The base64 text is decoded once, when the class is first initialized, and this single
        /// static array is what every Data call passes on.
        /// </summary>
        private static byte[] data = Convert.FromBase64String("MbbZuhqrMNr4p91UW/jyisPALRntHvh5iZQ/cAN8gxb265/X4wbDQPxKyWGa9zUN/BRkoTxgOUvUBak48A719fLz83XB5/fypOzU8PAO9f3dhBe9QOMiDBLur/yMSakmUY0Vjv35ooWeg5S6mIXA+sH49/Kk9ffiaApCe6RuHuzZSa7bIIJuxLbGSreW1EhancKUXCkza4m5/hg9MNb8N/HBc/D783Pw8PEqjmHN3YL+KmbXel0EbkH4yVKfijrXofvrEHggg4cih+EDAZgdPJNogAiRe3W5yTVMerpiSvsJUNDPOZAo1Tmv7oTPK2Iqwfv3+dr38PT09vLywfz3+Nt3uXdMMSfssW+mSMlhhoejI1m6gZ9JlqKFnoOUupiFwe/m/MPBwcXBwMDGwOtgcUhOFP06zUr/tZPXC/XYR7gmFYlZXlmcVjArmdyXPT7Y+qHdEvrB+PfypPX34vOkosDmweT3+Nt3GkaxcMx2zIGgIDWsfFQtjpup6y/zpKLA5sHk9/jbd7l3Bvzw+PDn+cTDwsSr5vzFwcHCw8bAxsTDwsSr9fL9+aKFnoOUupiFwODB/vfypPX6yL06vp8xQq5GZEtIWay7hVoengb88PD69PHyc/Dw8UPxEc0AGRiT23e5dwb88PD69PHBrsDgwf738qSFwODB/vfypPX7/fmihZ6DlLqYhbl3Bvzw+PDn+aKFnoOUupiFwXPwMwoXruMw8/Lw8fBSysHIwf738qT7/fmihZ6DlLqYhcDgwf738qT1+pJaZmvaMtspIUMQJKv8yOqeltlYkYfGox0OXeis/eTee/4EeDkm2uywVI/4fEvMzDyBpikcHiQrhjli9cGuwODB/vfypPXy/fmihZ6DlLqY08H89/jbd7l3Bvzw8PD08fJz8P7s4vDwDvX0wfLw8A7B//fypOz+8D6JXaxLz66h2q3YfSwzJtvmLtNFFp4R6hf8mTzUnzKH+QS7+l+Lhc3Bc/KFwXPzrVHy8/Dz8/Dwwfz3+MDgwf738qT1+v35ooWeg5S6mIXAdIm5PzE04+Cb/v1f3vQ7nouVjtE1WPpCPpP+CkVNBip1r9katvwAHONyJ3aJnGhMr0L7EWk/Bxsyf5yYPpXNnHGown07x/fb4Op8uD/5Dpd9EIAqu7QC3Ohn8qdwV7UfhIaqou8d2mD0Vsy+");
        private static int[] order = new int[] { 37,22,23,29,39,39,33,35,14,19,34,15,30,32,33,16,26,26,42,39,35,23,35,31,35,39,30,27,29,40,43,31,33,33,40,39,43,37,40,40,42,41,43,43,44 };
        private static int key = 241;
        public static readonly bool IsPopulated = true;

        public static byte[] Data() {
        	if (!IsPopulated) {
        		return null;
        	}
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
