/*
 * Both methods yield a CompanyInitializationResult: one takes a caller-supplied async function
 * returning that same result type plus a sync type, the other a restored database path, company,
 * settings and last sync time.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport.Results;
using System;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface INewCompanyUnitLoader
    {
        Task<CompanyInitializationResult> InitializeCompanyWithNewCompanyUnit(Func<Task<CompanyInitializationResult>> initializeCompanyFunc, SyncTypeEnum syncType);

        Task<CompanyInitializationResult> RestoreCompanyWithNewCompanyUnit(string restoredDatabasePath, Company restoredCompany, Settings restoredSettings, DateTimeOffset lastSyncTime);
    }
}
