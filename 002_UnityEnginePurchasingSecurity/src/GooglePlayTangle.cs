/*
 * Uses the same layout as the Apple class, with its own Base64 payload, a 15-entry order table and
 * key 79, and reads them only through Data.
 */
namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        /// <summary>
        /// Decoded from Base64 once, at static initialization.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("P6rKb++GveyHhIzB6IGcN77iKVj8WGpY0WuCvK6L5SP9jhw9WyZaGwtXp8F7QiEx0pB2z35OJJelKAkBzU5AT3/NTkVNzU5OT/0auDFIzQf0LNu65qtB8OjPK05Gp7RVqwrqkWX38trsdj5QYrOMOlTXjB60iyXtH+ATzBlNyrx49EVAXbl++NqTQUcdURyQ4eygIj0Mt/aKaYurURwsZjYflswUC6XjxPLQrt5Ofm/h4uy+O+Xn5FlEAcJ+p7sCXO3miE57RKL/5JZdTARciTDz3PXnx2gFs73FYuMvZ2TP9FqnkLIfxj6eEoLmGlAiXNHTcvV5JWpySE5AmbJnGE9hjud/zU5tf0JJRmXJB8m4Qk5OTkpPTIg1n8lpCwNRbE1MTk9O");
        private static int[] order = new int[] { 8,13,11,13,10,5,12,13,9,10,12,13,13,13,14 };
        private static int key = 79;

        public GooglePlayTangle() {        
        }

        /// <summary>
        /// Each call runs the helper again on these three static fields.
        /// </summary>
        public static byte[] Data() {
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
