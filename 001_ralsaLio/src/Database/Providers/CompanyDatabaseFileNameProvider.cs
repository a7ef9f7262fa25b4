using System;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers
{
    /// <summary>
    /// Builds one database file name per company unit.
    /// </summary>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyDatabaseFileNameProvider : ICompanyDatabaseFileNameProvider
    {
        public string GetDbFileName(Guid companyUnitId)
        {
            // Format D gives the hyphenated GUID without braces, so each unit gets a distinct name
            // ending in _ralsaLio.
            return string.Format("{0:D}_ralsaLio", companyUnitId);
        }
    }
}
