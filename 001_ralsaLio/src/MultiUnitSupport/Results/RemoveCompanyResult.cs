/*
 * Reports the outcome of removing a company: a success flag plus any exception.
 */
namespace ralsaLio.MultiUnitSupport.Results
{
    public class RemoveCompanyResult
    {
        public bool Success { get; set; }
        public System.Exception Exception { get; set; }
    }
}
