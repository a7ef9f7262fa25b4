/*
 * Removes a company unit and its data. An active unit is first closed by the shutter resolved for
 * its SyncType. Then the database file, app properties, secure storage account and global database
 * record are deleted in that order. If FileUsedByAnotherProcessException occurs, a unit that was
 * active is reactivated and the user is notified; the result then has neither Success nor
 * Exception. Any other exception is recorded in the result.
 */
using ralsaLio.AppProperties;
using ralsaLio.Database;
using ralsaLio.Database.Providers;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    class CompanyUnitRemover : ICompanyUnitRemover
    {
        public async Task<RemoveCompanyResult> RemoveCompanyUnit(CompanyUnit companyUnit)
        {
            RemoveCompanyResult result = new RemoveCompanyResult();

            // Declared outside the try so the catch knows whether the unit had been closed and
            // must be reopened.
            bool isUnitActive = false;

            try
            {
                isUnitActive = IsUnitActive(companyUnit.Id);
                if (isUnitActive)
                {
                    // The shutter is resolved by sync type, so MPohoda units also get the logout
                    // step.
                    await ContainerProvider.Resolve<ICompanyUnitShutter>(companyUnit.SyncType).CloseActiveCompanyUnit();
                }

                // The file goes first, so if deleting it throws, the properties, secure values and
                // global record are still in place and the unit can be set active again.
                DeleteCompanyDatabaseFile(companyUnit);
                await DeleteCompanyAppProperties(companyUnit);
                await DeleteSecureStorageValues(companyUnit.Id);
                await DeleteCompanyUnitFromGlobalDatabase(companyUnit.Id);

                result.Success = true;
            }
            catch (FileUsedByAnotherProcessException)
            {
                if (isUnitActive)
                {
                    // Restores the active state and republishes the open events, undoing the close
                    // done before the failed delete.
                    await ContainerProvider.Resolve<ICompanyUnitUpdater>().SetAsActive(companyUnit);

                    EventSystem.Publish<ActiveCompanyChangedEvent>();
                    EventSystem.Publish<CompanyOpenedEvent>();
                }

                await DependencyService
                        .Get<IDialogService>()
                        .ShowDialogAsync(Strings.Notification, Strings.CompanyDatabaseUsedByAnotherProcess, Strings.Ok, null);
            }
            catch (Exception ex)
            {
                result.Exception = ex;
                ExceptionService.LogException(ex);
            }

            return result;
        }

        private bool IsUnitActive(Guid companyUnitId)
        {
            // No active unit means the removed unit cannot be active.
            CompanyUnit activeUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;

            if (activeUnit == null)
            {
                return false;
            }

            return activeUnit.Id == companyUnitId;
        }

        private void DeleteCompanyDatabaseFile(CompanyUnit companyUnit)
        {
            DependencyService
                .Get<IFileService>()
                .DeleteFromPath(ContainerProvider.Resolve<IDatabasePathProvider>()
                                                 .GetPath(companyUnit.DbFileName));
        }

        private Task DeleteCompanyAppProperties(CompanyUnit companyUnit)
        {
            var companyAppPropertiesService =
                ContainerProvider.Resolve<ICompanyAppPropertiesService>();
            // The properties service is bound to the removed unit's Id and sync type before
            // clearing, so only that unit's properties are cleared.
            companyAppPropertiesService.Initialize(companyUnit.Id, companyUnit.SyncType);

            return companyAppPropertiesService.ClearAppPropertiesAsync();
        }

        private Task DeleteCompanyUnitFromGlobalDatabase(Guid companyUnitId)
        {
            return
                ContainerProvider.Resolve<ralsaLio.Services.ICompanyUnitService>().Delete(companyUnitId);
        }

        private Task DeleteSecureStorageValues(Guid companyUnitId)
        {
            return ContainerProvider.Resolve<ISecureStorageService>().DeleteAccountAsync(companyUnitId);
        }
    }
}
