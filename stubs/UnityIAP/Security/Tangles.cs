// Stand-in for the classes that the Unity IAP plug-in generates per project
// (GooglePlayTangle, AppleTangle, UnityChannelTangle in UnityEngine.Purchasing.Security). The
// generated ones hold the obfuscated store keys; these hold no key, only a small fixed
// placeholder.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        private static readonly byte[] s_Data = { 0x53, 0x54, 0x41, 0x4E, 0x44, 0x2D, 0x49, 0x4E };

        public static byte[] Data()
        {
            return (byte[])s_Data.Clone();
        }
    }

    public class AppleTangle
    {
        private static readonly byte[] s_Data = { 0x53, 0x54, 0x41, 0x4E, 0x44, 0x2D, 0x49, 0x4E };

        public static byte[] Data()
        {
            return (byte[])s_Data.Clone();
        }
    }

    public class UnityChannelTangle
    {
        private static readonly byte[] s_Data = { 0x53, 0x54, 0x41, 0x4E, 0x44, 0x2D, 0x49, 0x4E };

        public static byte[] Data()
        {
            return (byte[])s_Data.Clone();
        }
    }
}
