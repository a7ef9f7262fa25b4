/*
 * Builds one string from a company name and a cash box name.
 */
namespace ralsaLio.Providers
{
    public interface ICompanyUnitNameService
    {
        string GetNameAndCashBoxName(string companyName, string cashBoxName);
    }
}
