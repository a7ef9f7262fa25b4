/*
 * Checks a stored Base64 salted hash against a freshly computed one. The input is supplied lazily,
 * so it is produced only after the stored value passes the format checks.
 */
using System;
using Xamarin.Forms;

namespace ralsaLio.Services
{
    public static class HashServiceHelper
    {
        public static bool CheckHashValidity(string hash, Func<string> hashInputFunc)
        {
            if (string.IsNullOrEmpty(hash))
            {
                return false;
            }

            byte[] bytesFromHash;

            try
            {
                bytesFromHash = Convert.FromBase64String(hash);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                return false;
            }

            // 36 bytes means a 16-byte salt followed by 20 bytes of hash. Any other length is
            // rejected before the input function is called.
            if (bytesFromHash.Length != 36)
            {
                return false;
            }

            byte[] saltFromHash = new byte[16];
            Array.Copy(bytesFromHash, 0, saltFromHash, 0, 16);
            // The hash service comes from Xamarin.Forms DependencyService, and it is given the
            // salt taken from the stored value.
            byte[] hashToCompare = DependencyService.Get<IHashService>().ComputeHash(hashInputFunc(), saltFromHash);

            // Compares only positions 16 to 35, using the same offsets in both arrays. The
            // computed array is therefore read at those positions too, and the first mismatch
            // returns false.
            for (int i = 16; i < bytesFromHash.Length; i++)
            {
                if (bytesFromHash[i] != hashToCompare[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
