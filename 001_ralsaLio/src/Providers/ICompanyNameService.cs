/*
 * Builds one string from a company name and an affix string.
 */
namespace ralsaLio.Providers
{
    public interface ICompanyNameService
    {
        string GetNameWithAffix(string companyName, string companyAffix);
    }
}
