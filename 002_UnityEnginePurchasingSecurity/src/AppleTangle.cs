/*
 * Keeps an encoded byte payload, an integer order table and an integer key as static fields, and
 * exposes them only through Data, which hands all three to a static helper on another class and
 * returns its result. No instance state exists, so callers never need to construct the class.
 */
namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        /// <summary>
        /// The Base64 text is decoded once, when the static fields are initialized. Malformed text
        /// would throw FormatException there, which would surface as a TypeInitializationException
        /// on first use of the class.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("TKQjnwvc4IcHC0RbnRQqG6ecaORFTwtIREVPQl9CREVYC0RNC15YTkJNQkhKX0JERQtqXl9DRFlCX1IanhGG3yQlK7kgmgo9BV/+FybwST0HC0hOWV9CTUJISl9OC1tER0JIUqkqKy0iAa1jrdxITy4qG6rZGwEtNLrwNWx7wC7GdVKvBsAdiXxnfscEG6roLSMALSouLiwpKRuqnTGqmB2yZwZTnMansPfYXLDZXflcG2TqNK6orjCyFmwc2YKwa6UH/5q7OfMtGyQtKH42OCoq1C8uGygqKtQbNgGtY63cJioqLi4rG0kaIBsiLSh+GzotKH4vITghaltbR04LYkVIBRoFa43cbGZUI3UbNC0ofjYILzMbPS4rKKkqJCsbqSohKakqKivPuoIipFiqS+0wcCIEuZnTb2PbSxO1Pt5bR04LeUREXwtoahs1PCYbHRsfGSMALSouLiwpKj01Q19fW1gRBARcGB1xG0kaIBsiLSh+Ly04KX54GjgtKH42JS89Lz8A+0Jsv10i1d9AplRqg7PS+uFNtw9AOvuIkM8wAeg0eU5HQkpFSE4LREULX0NCWAtITllfQ0RZQl9SGj0bPy0ofi8oOCZqW5obc8dxLxmnQ5ikNvVOWNRMdU6XgIhauWx4fuqEBGqY09DIW+bNiGcNGw8tKH4vIDg2altbR04LaE5ZX761USePbKBw/z0cGODvJGblP0L6W0dOC2hOWV9CTUJISl9CREULal7yHVTqrH7yjLKSGWnQ8/5atVWKeQtKRU8LSE5ZX0JNQkhKX0JERQtbC0RNC19DTgtfQ05FC0pbW0dCSEpuVTRnQHu9aqLvX0kgO6hqrBihqqs/APtCbL9dItXfQKYFa43cbGZUSUdOC1hfSkVPSllPC19OWUZYC0pHTgtiRUgFGg0bDy0ofi8gODZqWxYNTAuhGEHcJqnk9cCIBNJ4QXBPWUpIX0JITgtYX0pfTkZORV9YBRsLaGobqSoJGyYtIgGtY63cJioqKnKMLiJXPGt9OjVf+JygCBBsiP5EX0JNQkhKX04LSVILSkVSC1tKWV+gMqL10mBH3iyACRspwzMV03si+D0bPy0ofi8oOCZqW1tHTgt5RERfJi0iAa1jrdwmKiouLisoqSoqK3ckthbYAGIDMePV5Z6SJfJ1N/3gFuIyWd52Jf5UdLDZDiiRfqRmdibaURupKl0bJS0ofjYkKirULy8oKSovLTgpfngaOBs6LSh+LyE4IWpbWw/JwPqcW/QkbsoM4dpGU8bMnjw8YvNdtBg/Topcv+IGKSgqKyqIqSosx1YSqKB4C/gT75qUsWQhQNQA1x4ZGh8bGB1xPCYYHhsZGxIZGh8bG6kvkBupKIiLKCkqKSkqKRsmLSJcXAVKW1tHTgVIREYESltbR05ISpXfWLDF+U8k4FJkH/OJFdJT1EDjI3UbqSo6LSh+NgsvqSojG6kqLxucMJa4aQ85AewkNp1mt3VI42CrPIP3VQke4Q7+8iT9QP+JDwg63IqHUgtKWFheRk5YC0pISE5bX0pFSE7rSBhc3BEsB33A8SQKJfGRWDJknk8eCD5gPnI2mL/c3be15HuR6nN7e4Gh/vHP1/siLBybXl4K");
        /// <summary>
        /// Read only by Data, which passes this 61-entry table, the key and the payload together on
        /// every call. Nothing in this class writes these fields after initialization.
        /// </summary>
        private static int[] order = new int[] { 21,43,11,23,44,34,15,37,48,49,29,43,49,31,14,55,55,35,48,30,35,38,34,26,24,29,48,44,58,45,41,45,32,42,48,56,46,45,52,39,55,49,47,48,49,58,48,53,49,51,58,52,52,58,58,59,58,59,59,59,60 };
        private static int key = 43;

        /// <summary>
        /// The body is empty because every member is static, so an instance carries no data.
        /// </summary>
        public AppleTangle() {        
        }

        /// <summary>
        /// Nothing is cached here: each call runs the helper again on the same static inputs and
        /// returns its result directly.
        /// </summary>
        public static byte[] Data() {
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
