/*
 * Backup outcome before a sync: continue flag and a message.
 */
namespace ralsaLio.Utils
{
    public class BackupBeforeSyncResult
    {
        public bool Continue { get; set; }

        public string Message { get; set; }
    }
}
