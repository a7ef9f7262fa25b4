/*
 * Hashes strings in two ways: a salted PBKDF2 form and a plain SHA-512 digest of the UTF-8 bytes.
 */
using ralsaLio.Services;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ralsaLio.Droid.Services
{
    public class DroidHashService : IHashService
    {
        public byte[] ComputeHash(string input)
        {
            byte[] salt = new byte[16];
            new RNGCryptoServiceProvider().GetBytes(salt);

            return ComputeHash(input, salt);
        }

        public byte[] ComputeHash(string input, byte[] salt)
        {
            // PBKDF2 with 10000 iterations gives a 20-byte hash.
            byte[] hash = new Rfc2898DeriveBytes(input, salt, 10000).GetBytes(20);

            // The result is 36 bytes: the salt in bytes 0 to 15, then the hash in bytes 16 to 35.
            // The salt must hold at least 16 bytes, since exactly 16 are copied.
            byte[] hashBytes = new byte[36];
            Array.Copy(salt, 0, hashBytes, 0, 16);
            Array.Copy(hash, 0, hashBytes, 16, 20);

            return hashBytes;
        }

        public byte[] ComputeSha512Hash(string input)
        {
            return SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
        }
    }
}
