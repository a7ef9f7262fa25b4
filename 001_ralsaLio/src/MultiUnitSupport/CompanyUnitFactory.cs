/*
 * Builds a new company unit with a fresh random Guid and derives its database file name from that
 * Guid, so each unit's file name follows its Id. The unit is only returned, not stored.
 */
using System;
using ralsaLio.Database;
using ralsaLio.Database.Providers;
using ralsaLio.Providers;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class CompanyUnitFactory : ICompanyUnitFactory
    {
        public CompanyUnit CreateEmpty()
        {
            CompanyUnit companyUnit = new CompanyUnit
            {
                Id = Guid.NewGuid(),
            };

            var dbFileNameProvider = ContainerProvider.Resolve<ICompanyDatabaseFileNameProvider>();
            companyUnit.DbFileName = dbFileNameProvider.GetDbFileName(companyUnit.Id);

            return companyUnit;
        }
    }
}
