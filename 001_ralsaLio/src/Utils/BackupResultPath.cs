/*
 * Carries a backup's path as a single string.
 */
namespace ralsaLio.Utils
{
    public class BackupResultPath
    {
        public string BackupPath { get; set; }
    }
}
