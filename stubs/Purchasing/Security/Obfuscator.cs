// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.Obfuscator. It is no working decoder: the
// receipt-validation data it is given stays undecoded, and it returns no bytes.
namespace UnityEngine.Purchasing.Security
{
    public static class Obfuscator
    {
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            return new byte[0];
        }
    }
}
