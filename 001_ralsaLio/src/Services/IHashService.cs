/*
 * Hashes strings to byte arrays, plainly, with a salt, or with SHA-512.
 */
namespace ralsaLio.Services
{
    public interface IHashService
    {
        byte[] ComputeHash(string input);

        byte[] ComputeHash(string input, byte[] salt);

        byte[] ComputeSha512Hash(string input);
    }
}
