/*
 * Reports the single-unit to multi-unit migration outcome, with any caught exception.
 */
namespace ralsaLio.MultiUnitSupport.Results
{
    public class MultiUnitAppMigrationResult
    {
        public bool Success { get; set; }
        public System.Exception Exception { get; set; }
    }
}
