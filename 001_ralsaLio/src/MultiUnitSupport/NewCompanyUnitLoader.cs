/*
 * Creates company units for new or restored companies. Each path first inserts a new unit and then
 * sets up the company. If the result is not successful, the finally block removes that unit again.
 * For a new company, the duplication checker that matches the sync type is active while the
 * caller's initialization runs. A duplicate found there lets the user choose to open the existing
 * unit instead.
 */
using System.Threading.Tasks;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    internal class NewCompanyUnitLoader : INewCompanyUnitLoader
    {
        /// <summary>
        /// Returns early with Success false when the company database fails to initialize, and the
        /// finally block then removes the new unit. The unit is updated only if the caller's
        /// initialization succeeds.
        /// </summary>
        public async Task<CompanyInitializationResult> InitializeCompanyWithNewCompanyUnit(System.Func<Task<CompanyInitializationResult>> initializeCompanyFunc, Constants.SyncTypeEnum syncType)
        {
            var result = new CompanyInitializationResult();
            var companyUnit = await CreateAndSaveNewCompanyUnit(syncType);

            try
            {
                if (!await InitializeCompanyDatabase())
                {
                    return result;
                }

                // Checking starts just before the caller's initialization, so duplicate checks
                // inside it can throw. The finally block stops it on every exit path.
                GetCompanyUnitDuplicationChecker(syncType).StartChecking();
                result = await initializeCompanyFunc();

                if (result.Success)
                {
                    await UpdateCompanyUnit(companyUnit);
                }
            }
            catch (Duplication.DuplicateCompanyUnitException dcuException)
            {
                // After a duplicate, result still has Success false, so the new unit is removed.
                // Answering Yes only sets the existing unit as the one to open.
                var userWantsToOpenActiveDuplicate = await DependencyService.Get<Services.IDialogService>().ShowDialogAsync(Resources.Strings.Error + " - " + Resources.Strings.DuplicateCompanyUnit,
                    string.Format(Resources.Strings.CompanyUnitAlreadyExists, dcuException.DuplicateCompanyUnit.NameAndCashBoxName), Resources.Strings.Yes, Resources.Strings.No);
                if (userWantsToOpenActiveDuplicate)
                {
                    result.CompanyUnitToOpen = dcuException.DuplicateCompanyUnit;
                }
            }
            catch(System.Exception ex)
            {
                result.Exception = ex;
                Services.ExceptionService.LogException(ex);
            }
            finally
            {
                GetCompanyUnitDuplicationChecker(syncType).StopChecking();
                if (!result.Success)
                {
                    // For MPohoda units, SkipFullLogout is set before the unit is removed.
                    if (companyUnit.SyncType == Constants.SyncTypeEnum.MPohoda)
                    {
                        ContainerProvider.Resolve<Api.Services.IMphLogoutService>().SkipFullLogout = true;
                    }
                    await ContainerProvider.Resolve<ICompanyUnitRemover>().RemoveCompanyUnit(companyUnit);
                }
            }

            return result;
        }
        
        /// <summary>
        /// The restored unit is inserted as inactive. The restored file is copied over the unit's
        /// database path with overwrite enabled, and the unit is filled from the restored company,
        /// settings and sync time, with no Mph user. Success is set only after both steps, so any
        /// failure removes the unit.
        /// </summary>
        public async Task<CompanyInitializationResult> RestoreCompanyWithNewCompanyUnit(string restoredDatabasePath, Models.Company restoredCompany, Models.Settings restoredSettings, System.DateTimeOffset lastSyncTime)
        {
            var result = new CompanyInitializationResult();
            var companyUnit = await CreateAndSaveNewCompanyUnit(restoredSettings.SyncType, false);
            try
            {
                DependencyService.Get<Services.IFileService>().CopyFile(restoredDatabasePath, ContainerProvider.Resolve<Database.IDatabasePathProvider>().GetPath(companyUnit.DbFileName), true);
                await ContainerProvider.Resolve<ICompanyUnitUpdater>().UpdateCompanyUnit(companyUnit, restoredCompany, restoredSettings, lastSyncTime, null);
                result.CompanyUnitToOpen = companyUnit;
                result.Success = true;
            }
            catch(System.Exception ex)
            {
                result.Exception = ex;
                Services.ExceptionService.LogException(ex);
            }
            finally
            {
                if(!result.Success)
                {
                    await ContainerProvider.Resolve<ICompanyUnitRemover>().RemoveCompanyUnit(companyUnit);
                }
            }

            return result;
        }

        /// <summary>
        /// Package and MServer share the non-Mph checker and MPohoda uses the Mph checker. Any
        /// other value throws.
        /// </summary>
        private ICompanyUnitDuplicationChecker GetCompanyUnitDuplicationChecker(Constants.SyncTypeEnum syncTypeEnum)
        {
            ICompanyUnitDuplicationChecker provider;
            switch (syncTypeEnum)
            {
                case Constants.SyncTypeEnum.Package:
                    provider = ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>();
                    break;
                case Constants.SyncTypeEnum.MServer:
                    provider = ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>();
                    break;
                case Constants.SyncTypeEnum.MPohoda:
                    provider = ContainerProvider.Resolve<IMphCompanyUnitDuplicationChecker>();
                    break;
                default:
                    throw new Exceptions.EnumValueNotImplementedException<Constants.SyncTypeEnum>(syncTypeEnum);
            }

            return provider;
        }
        
        /// <summary>
        /// Fills the unit from the cached active company and settings, uses the current time as its
        /// sync time, and passes the current Mph user's Guid, or null when there is no user.
        /// </summary>
        private Task UpdateCompanyUnit(CompanyUnit companyUnit)
        {
            return ContainerProvider.Resolve<ICompanyUnitUpdater>().UpdateCompanyUnit(companyUnit, Utils.CompanyCacheProvider.ActiveCompany, Utils.CompanyCacheProvider.Settings, System.DateTimeOffset.Now, Api.Services.MphUserProvider.CurrentUser?.Guid);
        }

        private async Task<CompanyUnit> CreateAndSaveNewCompanyUnit(Constants.SyncTypeEnum syncType, bool isActive = true)
        {
            var companyUnit = ContainerProvider.Resolve<ICompanyUnitFactory>().CreateEmpty();
            companyUnit.SyncType = syncType;
            companyUnit.IsActive = isActive;
            await ContainerProvider.Resolve<Services.ICompanyUnitService>().Insert(companyUnit);
            return companyUnit;
        }

        /// <summary>
        /// Initializes the company database service with two null arguments and reports only
        /// whether it succeeded.
        /// </summary>
        private async Task<bool> InitializeCompanyDatabase()
        {
            var dbInitService = ContainerProvider.Resolve<Database.Services.IDatabaseInitializationService<Database.ICompanyDatabase>>();
            dbInitService.InitializeService(null, null);
            return (await dbInitService.InitializeDatabase()).Success;
        }
    }
}
