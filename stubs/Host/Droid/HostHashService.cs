// Stands in for 002's DroidHashService: salted PBKDF2 (SHA-1, 10000 rounds) and SHA-512, as on
// the phone, so stored hashes agree.
using System;
using System.Security.Cryptography;
using System.Text;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostHashService : IHashService
    {
        public byte[] ComputeHash(string input)
        {
            byte[] salt = new byte[16];
            RandomNumberGenerator.Fill(salt);

            return ComputeHash(input, salt);
        }

        /// <summary>
        /// Bytes 0-15 are the salt, bytes 16-35 the 20 bytes of PBKDF2 output.
        /// </summary>
        public byte[] ComputeHash(string input, byte[] salt)
        {
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(input), salt, 10000, HashAlgorithmName.SHA1, 20);

            byte[] hashBytes = new byte[36];
            Array.Copy(salt, 0, hashBytes, 0, 16);
            Array.Copy(hash, 0, hashBytes, 16, 20);

            return hashBytes;
        }

        public byte[] ComputeSha512Hash(string input)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                return sha512.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }
    }
}
