/*
 * Reports the outcome of opening a company, holding only the exception if one occurred.
 */
namespace ralsaLio.MultiUnitSupport.Results
{
    public class OpenCompanyResult
    {
        public System.Exception Exception { get; set; }
    }
}
