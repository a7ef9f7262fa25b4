/*
 * Writes changes to company unit records through ICompanyUnitService.Update. Every public method
 * first changes the passed instance in place and then persists the whole record. Callers therefore
 * see the new values on their own object even before the returned task completes.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using System.Threading.Tasks;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Constants;
using System;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyUnitUpdater : ICompanyUnitUpdater
    {
        /// <summary>
        /// Copies identity, name, cash box and sync type from the company and settings. It also
        /// stores the sync time and user Id as given.
        /// </summary>
        public Task UpdateCompanyUnit(CompanyUnit companyUnit, Company company, Settings settings, DateTimeOffset lastSyncTime, Guid? mphUserId)
        {
            companyUnit.CompanyId = company.Id;
            companyUnit.CompanyKey = company.Key;
            companyUnit.MphUserId = mphUserId;
            companyUnit.Name = company.CompanyNameWithAffix;
            companyUnit.CashBoxName = company.CashBoxName;
            companyUnit.SyncType = settings.SyncType;
            companyUnit.LastSyncTime = lastSyncTime;

            // The server address and port are kept only for MServer and cleared for every other
            // sync type, so a unit moved off MServer loses its old server values.
            if (companyUnit.SyncType == SyncTypeEnum.MServer)
            {
                companyUnit.MServerAddress = settings.ServerAddress;
                companyUnit.MServerPort = settings.ServerPort;
            }
            else
            {
                companyUnit.MServerAddress = null;
                companyUnit.MServerPort = null;
            }

            return UpdateCompanyUnit(companyUnit);
        }

        public Task UpdateCompanyUnit(CompanyUnit companyUnit)
        {
            return ContainerProvider.Resolve<ralsaLio.Services.ICompanyUnitService>().Update(companyUnit);
        }

        public Task SetAsInactive(CompanyUnit companyUnit)
        {
            return SetIsActive(companyUnit, false);
        }

        public Task SetAsActive(CompanyUnit companyUnit)
        {
            return SetIsActive(companyUnit, true);
        }

        public Task SetCompanyId(CompanyUnit companyUnit, Guid companyId)
        {
            companyUnit.CompanyId = companyId;
            return UpdateCompanyUnit(companyUnit);
        }

        /// <summary>
        /// The flag is set on the object before saving, so it stays changed even if the update
        /// fails.
        /// </summary>
        private Task SetIsActive(CompanyUnit companyUnit, bool isActive)
        {
            companyUnit.IsActive = isActive;
            return UpdateCompanyUnit(companyUnit);
        }
    }
}
