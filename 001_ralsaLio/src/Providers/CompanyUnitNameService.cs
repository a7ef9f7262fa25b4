/*
 * Formats a value as "company : cashBox". A null company name becomes empty, so it gives " :
 * Till1". A null or empty cash box returns just the company name.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Providers
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyUnitNameService : ICompanyUnitNameService
    {
        public string GetNameAndCashBoxName(string companyName, string cashBoxName)
        {
            if(companyName == null)
            {
                companyName = string.Empty;
            }

            if(!string.IsNullOrEmpty(cashBoxName))
            {
                return $"{companyName} : {cashBoxName}";
            }

            return companyName;
        }
    }
}
