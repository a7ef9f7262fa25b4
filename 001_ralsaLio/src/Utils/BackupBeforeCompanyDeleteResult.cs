/*
 * Backup outcome before company deletion: continue flag, message and backup path.
 */
namespace ralsaLio.Utils
{
    public class BackupBeforeCompanyDeleteResult
    {
        public bool Continue { get; set; }

        public string Message { get; set; }

        public BackupResultPath ResultPath { get; set; }
    }
}
