/*
 * Declares two directory tokens, one named for backups, one for packages.
 */
namespace ralsaLio.Constants
{
    public enum DirectoryToken
    {
        BackupDirToken,
        PackageDirToken
    }
}
