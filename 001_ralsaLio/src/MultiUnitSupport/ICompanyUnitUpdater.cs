/*
 * Asynchronous CompanyUnit updates: a full update from company, settings, last sync time and an
 * optional mph user, a plain update, active and inactive toggles, and company Id assignment.
 */
using ralsaLio.Models;
using ralsaLio.Models.GlobalDatabase.Tables;
using System;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyUnitUpdater
    {
        Task UpdateCompanyUnit(CompanyUnit companyUnit, Company company, Settings settings, DateTimeOffset lastSyncTime, Guid? mphUserId);

        Task UpdateCompanyUnit(CompanyUnit companyUnit);

        Task SetAsInactive(CompanyUnit companyUnit);

        Task SetAsActive(CompanyUnit companyUnit);

        Task SetCompanyId(CompanyUnit companyUnit, Guid companyId);
    }
}
