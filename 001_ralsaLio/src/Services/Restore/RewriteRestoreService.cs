/*
 * Decides where a backup is restored while a company unit is already open. The duplicate check
 * sorts the backup into one of three cases: it belongs to the active unit, to another existing
 * unit, or to none. For the active unit, the user confirms, the license is checked and the active
 * database file is overwritten. In the other two cases, a warning names both units and, once the
 * user confirms, either a new unit is created or the other unit's file is overwritten and that
 * unit is returned to open.
 */
namespace ralsaLio.Services.Restore;

using Utils.Attributes;
using System.Threading.Tasks;
using Database;
using Database.Providers;
using MultiUnitSupport;
using MultiUnitSupport.Duplication;
using Models;
using Models.GlobalDatabase.Tables;
using Providers;
using Resources;
using Xamarin.Forms;
using CompanyUnit = Models.GlobalDatabase.Tables.CompanyUnit;

[IocRegisterIncludingInterfacesAsMultiInstance]
internal class RewriteRestoreService : RestoreServiceBase, IRewriteRestoreService
{
    protected override async Task<RestoreResult> ExecuteRestore(Company restoredCompany, Settings restoredSettings, string restoredDatabasePath)
    {
        // Set only when the duplicate is a unit other than the active one. It stays null both when
        // there is no duplicate and when the duplicate is the active unit, which
        // isActiveCompanyUnit marks.
        CompanyUnit duplicateCompanyUnit = null;
        var isActiveCompanyUnit = false;
        try
        {
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().StartChecking();
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().ThrowIfExistsCompanyUnitDuplication(restoredCompany);
        }
        catch (DuplicateCompanyUnitException e)
        {
            // Compares ids to tell whether the backup belongs to the unit that is open now.
            if (e.DuplicateCompanyUnit.Id.Equals(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id))
            {
                isActiveCompanyUnit = true;
            }
            else
            {
                duplicateCompanyUnit = e.DuplicateCompanyUnit;
            }
        }
        finally
        {
            // Sits in finally so checking stops whatever the check did.
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().StopChecking();
        }

        if (isActiveCompanyUnit)
        {
            var isConfirmed = await ConfirmRestoreToActiveCompanyUnit();
            if (!isConfirmed)
            {
                return new RestoreResult();
            }
            
            return await RestoreToActiveCompanyUnit(restoredCompany, restoredSettings, restoredDatabasePath);
        }
        else
        {
            // This branch covers both the no-duplicate case and the different-unit case.
            // duplicateCompanyUnit tells them apart, both for the dialog text and for the restore
            // path.
            var isConfirmed = await ConfirmRestoreToNonActiveCompanyUnit(restoredCompany, duplicateCompanyUnit);
            if (!isConfirmed)
            {
                return new RestoreResult();
            }

            // no CompanyUnit duplication => create new CompanyUnit
            if (duplicateCompanyUnit == null)
            {
                return await RestoreToNewCompanyUnit(restoredCompany, restoredSettings, restoredDatabasePath);
            }

            return await RestoreToDifferentCompanyUnit(restoredDatabasePath, duplicateCompanyUnit);
        }
    }

    private async Task<bool> ConfirmRestoreToActiveCompanyUnit()
    {
        return await DependencyService.Get<IDialogService>().ShowDialogAsync(
            Strings.Notification,
            string.Format(Strings.RewriteRestoreConfirm, this.ZipFileName),
            Strings.Ok,
            Strings.Cancel
        );
    }

    private async Task<bool> ConfirmRestoreToNonActiveCompanyUnit(Company restoredCompany, CompanyUnit duplicateCompanyUnit)
    {
        // Appends the sentence for either creating a new unit or restoring the existing one. The
        // format arguments are the active unit's name first and the backup's unit name second.
        var createOrRestore = duplicateCompanyUnit == null ? Strings.CloseCurrentAndRestoreNewCompanyUnit : Strings.CloseCurrentAndRestoreExistingCompanyUnit;
        return await DependencyService.Get<IDialogService>().ShowDialogAsync(
            Strings.Warning,
            string.Format(
                Strings.BackupContainsDifferentCompanyUnit + " " + createOrRestore,
                ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.NameAndCashBoxName,
                ContainerProvider.Resolve<ICompanyUnitNameService>().GetNameAndCashBoxName(restoredCompany.CompanyNameWithAffix, restoredCompany.CashBoxName)
            ),
            Strings.Ok,
            Strings.Cancel
        );
    }
    
    private async Task<RestoreResult> RestoreToActiveCompanyUnit(Company restoredCompany, Settings restoredSettings, string restoredDatabasePath)
    {
        // A false license result ends the restore with an empty result and leaves the active
        // database untouched.
        var licenseResult = await CheckLicense(restoredCompany, restoredSettings, restoredDatabasePath);
        if (!licenseResult)
        {
            return new RestoreResult();
        }

        // The target is the active database path from the active path provider. Unlike the other
        // paths, this one reports a success message and no unit to open.
        await ReplaceDatabaseFile(restoredDatabasePath, ContainerProvider.Resolve<IActiveDatabasePathProvider<ICompanyDatabase>>().Path);
        return new RestoreResult
        {
            Success = true,
            ResultMessage = string.Format(Strings.RestoreSuccessfullyCompleted, this.ZipFileName)
        };
    }
}
