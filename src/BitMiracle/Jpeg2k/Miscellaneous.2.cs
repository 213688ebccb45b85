/*
 * Shared helpers. The byte comparison checks the first count bytes of two arrays; it returns false
 * when either array is shorter and true when count is 0. The library check throws J2kException
 * with the native error report when initialization is not ready.
 */
using BitMiracle.Jpeg2k.Decoding;

namespace BitMiracle.Jpeg2k
{
    internal static class Miscellaneous
    {
        public static bool is_same_memory(byte[] a, byte[] b, int count)
        {
            if (a.Length < count)
                return false;

            if (b.Length < count)
                return false;

            for (int i = 0; i < count; ++i)
                if (a[i] != b[i])
                    return false;
            
            return true;
        }

        public static void check_library_works()
        {
            var init = ThirdPartyLibs.dll.DllInitialization;
            
            if (!init.IsReady)
            throw new J2kException (init.ErrorReport);
        }
    }
}
