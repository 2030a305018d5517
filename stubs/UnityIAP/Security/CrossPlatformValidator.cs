// Stand-in for Unity IAP (UnityEngine.Purchasing.Security): CrossPlatformValidator, the local
// receipt check. It parses Google Play receipts (signature present, known purchase state); other stores fail.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        private readonly byte[] m_GooglePublicKey;
        private readonly byte[] m_AppleRootCert;
        private readonly byte[] m_UnityChannelPublicKey;

        /// <summary>
        /// The bundle id is not compared: the stand-in store does not know the app's id and
        /// writes an empty packageName.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId)
        {
            m_GooglePublicKey = googlePublicKey;
            m_AppleRootCert = appleRootCert;
            m_UnityChannelPublicKey = unityChannelPublicKey;
        }

        /// <summary>
        /// Parses the unified receipt and returns the purchases it holds. Throws
        /// IAPSecurityException when the receipt is empty or malformed, has no signature, or comes
        /// from a store the stand-in cannot verify.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (string.IsNullOrEmpty(unityIAPReceipt))
            {
                throw new IAPSecurityException("The receipt is empty");
            }

            Dictionary<string, object> wrapper = DecodeObject(unityIAPReceipt, "receipt");
            string store = GetString(wrapper, "Store");
            string payload = GetString(wrapper, "Payload");

            switch (store)
            {
                case "GooglePlay":
                    return new IPurchaseReceipt[] { ValidateGooglePlay(payload) };
                case "AppleAppStore":
                case "MacAppStore":
                    if (m_AppleRootCert == null || m_AppleRootCert.Length == 0)
                    {
                        throw new IAPSecurityException("No Apple root certificate was given");
                    }
                    throw new IAPSecurityException("Apple receipt data cannot be verified by the stand-in store");
                case "UnityChannel":
                    if (m_UnityChannelPublicKey == null || m_UnityChannelPublicKey.Length == 0)
                    {
                        throw new IAPSecurityException("No Unity Channel public key was given");
                    }
                    throw new IAPSecurityException("Unity Channel receipt data cannot be verified by the stand-in store");
                default:
                    throw new IAPSecurityException("Store not supported: " + store);
            }
        }

        private GooglePlayReceipt ValidateGooglePlay(string payload)
        {
            if (m_GooglePublicKey == null || m_GooglePublicKey.Length == 0)
            {
                throw new IAPSecurityException("No Google Play public key was given");
            }

            Dictionary<string, object> payloadObject = DecodeObject(payload, "Google Play payload");
            string json = GetString(payloadObject, "json");
            string signature = GetString(payloadObject, "signature");

            if (string.IsNullOrEmpty(signature))
            {
                throw new IAPSecurityException("Invalid signature");
            }

            Dictionary<string, object> purchase = DecodeObject(json, "Google Play purchase data");
            long purchaseTime = GetLong(purchase, "purchaseTime");
            long purchaseState = GetLong(purchase, "purchaseState");
            if (purchaseState < 0 || purchaseState > 2)
            {
                throw new IAPSecurityException("Unknown purchase state " + purchaseState);
            }

            return new GooglePlayReceipt(
                GetString(purchase, "productId"),
                GetString(purchase, "orderId"),
                GetString(purchase, "packageName"),
                GetString(purchase, "purchaseToken"),
                DateTimeOffset.FromUnixTimeMilliseconds(purchaseTime).UtcDateTime,
                (GooglePlayPurchaseState)purchaseState);
        }

        private static Dictionary<string, object> DecodeObject(string json, string what)
        {
            Dictionary<string, object> result = MiniJson.JsonDecode(json) as Dictionary<string, object>;
            if (result == null)
            {
                throw new IAPSecurityException("Malformed " + what);
            }
            return result;
        }

        private static string GetString(Dictionary<string, object> dictionary, string key)
        {
            object value;
            if (!dictionary.TryGetValue(key, out value) || !(value is string))
            {
                throw new IAPSecurityException("Malformed receipt: '" + key + "' is missing");
            }
            return (string)value;
        }

        private static long GetLong(Dictionary<string, object> dictionary, string key)
        {
            object value;
            if (!dictionary.TryGetValue(key, out value) || !(value is long))
            {
                throw new IAPSecurityException("Malformed receipt: '" + key + "' is missing");
            }
            return (long)value;
        }
    }
}
