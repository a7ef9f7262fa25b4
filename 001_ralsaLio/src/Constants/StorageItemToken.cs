/*
 * Tokens for stored items: the backup and package directories, and XML, picked and text files.
 */
namespace ralsaLio.Constants
{
    public enum StorageItemToken
    {
        BackupDirToken,
        PackageDirToken,
        XmlFileToken,
        PickedFileToken,
        TxtFileToken
    }
}
