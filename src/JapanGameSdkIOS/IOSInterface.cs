/*
 * Declares native iOS SDK calls bound through __Internal, the app's own binary, for starting a
 * purchase and sending tracking data, with every argument passed as a string.
 */
using System.Runtime.InteropServices;

namespace JapanGameSdkIOS {
    class IOSInterface {
        
        [DllImport ("__Internal")]
        public static  extern void sdkPay (string roleId, string productID, string buyCount, string totalPrice, string productName, string productDesc, 
                                    string gseId, string payCallbackUrl, string extraInfo);

        [DllImport ("__Internal")]
        public static  extern void sdkDataTracking (string metric, string jsonData );
    }

}
