/*
 * Reports a company unit integrity check, which is unsuccessful with no message by default.
 */
namespace ralsaLio.MultiUnitSupport.Results
{
    public class CompanyUnitIntegrityCheckResult
    {
        public bool Success { get; set; } = false;
        public string ErrorMessage { get; set; } = null;
    }
}
