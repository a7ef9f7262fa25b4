/*
 * Joins a company name and its affix with a single space, e.g. "Shop" and "Ltd" give "Shop Ltd". A
 * null or empty affix returns the name alone.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Providers
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyNameService : ICompanyNameService
    {
        public string GetNameWithAffix(string companyName, string companyAffix)
        {
            if(!string.IsNullOrEmpty(companyAffix))
            {
                return $"{companyName} {companyAffix}";
            }

            return companyName;
        }
    }
}
