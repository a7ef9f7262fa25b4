/*
 * Reports the outcome of creating or restoring a company unit; CompanyUnitToOpen can point at an
 * existing duplicate to open.
 */
using ralsaLio.Models.GlobalDatabase.Tables;

namespace ralsaLio.MultiUnitSupport.Results
{
    public class CompanyInitializationResult
    {
        public bool Success { get; set; }
        public bool OpenCashboxPage { get; set; }
        public CompanyUnit CompanyUnitToOpen { get; set; } = null;
        public System.Exception Exception { get; set; }
    }
}
