/*
 * Decides where a checked and migrated backup is restored when no company unit is open yet. It
 * runs the duplicate check between StartChecking and StopChecking, and a
 * DuplicateCompanyUnitException supplies the matching unit. With no match, the user confirms
 * creating a new company unit. With a match, a Prism dialog offers to rewrite that unit's
 * database, to open it unchanged, or to cancel. Any other exception from the checker propagates to
 * the base class's Restore, which logs it and reports failure.
 */
namespace ralsaLio.Services.Restore;

using Utils.Attributes;
using System.Threading.Tasks;
using Constants.Xml;
using Database;
using Database.Connections;
using Database.Providers;
using Database.Providers.ConnectionProviders;
using Database.Services;
using Exceptions;
using License.Services;
using Migration;
using MultiUnitSupport;
using MultiUnitSupport.Duplication;
using MultiUnitSupport.Results;
using Models;
using Models.GlobalDatabase.Tables;
using PrismDialogs;
using Providers;
using Repositories.CompanyDatabase;
using Resources;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using CompanyUnit = Models.GlobalDatabase.Tables.CompanyUnit;

[IocRegisterIncludingInterfacesAsMultiInstance]
internal class InitRestoreService : RestoreServiceBase, IInitRestoreService
{
    protected override async Task<RestoreResult> ExecuteRestore(Company restoredCompany, Settings restoredSettings, string restoredDatabasePath)
    {
        // Stays null unless the checker throws a duplicate, and null later selects the new-unit
        // path.
        CompanyUnit duplicateCompanyUnit = null;
        try
        {
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().StartChecking();
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().ThrowIfExistsCompanyUnitDuplication(restoredCompany);
        }
        catch (DuplicateCompanyUnitException e)
        {
            duplicateCompanyUnit = e.DuplicateCompanyUnit;
        }
        finally
        {
            // Sits in finally so checking is stopped whether the check passes, finds a duplicate
            // or fails.
            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().StopChecking();
        }

        if (duplicateCompanyUnit == null)
        {
            var isConfirmed = await ConfirmRestoreToNewCompanyUnit(restoredCompany);
            if (!isConfirmed)
            {
                // An empty result, with Success false and no message, is how a cancelled restore
                // is reported.
                return new RestoreResult();
            }

            return await RestoreToNewCompanyUnit(restoredCompany, restoredSettings, restoredDatabasePath);
        }

        var dialogResult = await ConfirmRestoreToExistingCompanyUnit(duplicateCompanyUnit);
        // Only Rewrite overwrites the unit's database. Open returns the existing unit to open
        // without copying anything, and Cancel or any other value returns an empty result.
        if (dialogResult != RestoreDialogResultEnum.Rewrite)
        {
            var result = new RestoreResult();
            if (dialogResult == RestoreDialogResultEnum.Open)
            {
                result.CompanyUnitToOpen = duplicateCompanyUnit;
            }

            return result;
        }

        return await RestoreToDifferentCompanyUnit(restoredDatabasePath, duplicateCompanyUnit);
    }

    private async Task<bool> ConfirmRestoreToNewCompanyUnit(Company restoredCompany)
    {
        // The message names the restored unit by its company name with affix and its cash box
        // name, followed by the backup file name that Restore stored.
        return await DependencyService.Get<IDialogService>().ShowDialogAsync(
            Strings.Notification,
            string.Format(
                Strings.InitRestoreConfirm,
                ContainerProvider.Resolve<ICompanyUnitNameService>().GetNameAndCashBoxName(restoredCompany.CompanyNameWithAffix, restoredCompany.CashBoxName),
                this.ZipFileName
            ),
            Strings.Ok,
            Strings.Cancel
        );
    }

    private async Task<RestoreDialogResultEnum> ConfirmRestoreToExistingCompanyUnit(CompanyUnit duplicateCompanyUnit)
    {
        // Turns the callback-based Prism dialog into an awaitable task, so this method finishes
        // only once the dialog reports its result.
        var dialogResultTaskCompletionSource = new TaskCompletionSource<RestoreDialogResultEnum>();
        var dialogService = ContainerProvider.Resolve<Prism.Services.Dialogs.IDialogService>();
        dialogService.ShowDialog(
            nameof(RestoreDialog),
            new Prism.Services.Dialogs.DialogParameters
            {
                { "DuplicateCompanyUnitName", duplicateCompanyUnit.NameAndCashBoxName }
            },
            result =>
            {
                // A dialog result without a RestoreDialogResult parameter is treated as Cancel.
                if (result.Parameters.ContainsKey("RestoreDialogResult"))
                {
                    // TrySetResult ignores any later completion instead of throwing if the
                    // callback runs more than once.
                    dialogResultTaskCompletionSource.TrySetResult((RestoreDialogResultEnum)result.Parameters["RestoreDialogResult"]);
                }
                else
                {
                    dialogResultTaskCompletionSource.TrySetResult(RestoreDialogResultEnum.Cancel);
                }
            }
        );

        return await dialogResultTaskCompletionSource.Task;
    }
}
