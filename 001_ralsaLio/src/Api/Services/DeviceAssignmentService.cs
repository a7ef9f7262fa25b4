/*
 * Checks whether this device is the one assigned to the MPH account and, if not, asks the user and
 * assigns it. It starts from the server's current assignment and checks the remaining assignment
 * allowance. Confirmation dialogs follow, and then a choice about transferring numerical series.
 * The server is asked to assign the device, and ResolveAssignmentResult turns the returned status
 * into a result and an info dialog. When the assignment moves from another device, local numerical
 * series are rebuilt and documents are imported again. Initialize must run first, and the check
 * results are kept in properties that later steps read.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Converters;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using Strings = ralsaLio.Resources.Strings;

namespace ralsaLio.Api.Services
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class DeviceAssignmentService : IDeviceAssignmentService
    {
        /// <summary>
        /// State for one check: Initialize sets the first two properties, the check stores both
        /// server results, and the numerical-series step sets the flag that ResolveAssignmentResult
        /// reads.
        /// </summary>
        private SynchronizationInfo SynchronizationInfo { get; set; }
        private string Company { get; set; }
        private CurrentDeviceAssignmentCheckResultDto AssignmentCheckResult { get; set; }
        private CurrentDeviceAssignmentResultDto AssignmentResult { get; set; }
        private bool OldAndNewNumericalSeriesAreSame { get; set; }

        /// <summary>
        /// Must be called before the check, because the dialogs and the imports read the MPH user
        /// name, the company text and the synchronization info.
        /// </summary>
        public void Initialize(SynchronizationInfo synchronizationInfo, string company)
        {
            SynchronizationInfo = synchronizationInfo;
            Company = company;
        }

        /// <summary>
        /// Returns true at once if the server already reports this device as assigned. Otherwise it
        /// returns true only when the server then assigns it, and false after any declined dialog,
        /// an exhausted limit or an error status.
        /// </summary>
        public async Task<bool> CheckCurrentDeviceAssignmentAndTryAssignIfNeeded(CancellationToken cancellationToken = default)
        {
            var companyApiService = ContainerProvider.Resolve<ICompanyApiService>();
            var result = await companyApiService.GetCurrentAssignedDevice(cancellationToken).ConfigureAwait(false);
            AssignmentCheckResult = result;
            if (AssignmentCheckResult.IsDeviceAssigned)
            {
                return true;
            }

            // When no device is assigned at all, assignment goes ahead without any confirmation
            // dialog.
            bool noAssignedDeviceYet = AssignmentCheckResult.AssignedDeviceDto == null;
            bool assignConfirmed = noAssignedDeviceYet;
            if (!noAssignedDeviceYet)
            {
                // Example: a limit of 3 and a count of 3 leave 0, so the exceeded dialog is shown
                // and false is returned. A limit of 3 and a count of 1 leave 2, and that number
                // appears in the confirmation text.
                var remainingAssignments = AssignmentCheckResult.DeviceAssignmentLimitsDto.MaxRepetitionLimit
                                           - AssignmentCheckResult.DeviceAssignmentLimitsDto.CurrentRepetitionCount;

                if (remainingAssignments <= 0)
                {
                    await ShowAssignmentExceededDialog().ConfigureAwait(false);
                    return false;
                }

                assignConfirmed = await ShowAssignmentConfirmationDialog(remainingAssignments).ConfigureAwait(false);
                if (!assignConfirmed)
                {
                    return false;
                }

                // The user must also agree to synchronize on this device. Declining either dialog
                // returns false before the server is asked to assign.
                assignConfirmed = await ShowSynchronizationConfirmationDialog().ConfigureAwait(false);
            }

            if (!assignConfirmed)
            {
                return false;
            }

            (bool transferNumericalSeriesAndSynchronizeDocuments, bool synchronizeInFullNumericalSeriesAndDocuments) solution = await GetNumericalSeriesTransferSolution().ConfigureAwait(false);
            // Only the transfer choice is sent to the server; the second flag decides the local
            // resync afterwards.
            var assignResult = await companyApiService.AssignCurrentDevice(solution.transferNumericalSeriesAndSynchronizeDocuments, cancellationToken).ConfigureAwait(false);
            AssignmentResult = assignResult;

            return await ResolveAssignmentResult(noAssignedDeviceYet, solution.synchronizeInFullNumericalSeriesAndDocuments).ConfigureAwait(false);
        }

        private Task ShowAssignmentExceededDialog()
        {
            string title = Strings.DeviceAssignmentExceededTitle;
            string message = GetDeviceAssignmentExceededDialogMessage();

            return DependencyService.Get<IDialogService>().ShowDialogAsync(title, message, Strings.Ok, cancelButton: null);
        }

        private Task<bool> ShowAssignmentConfirmationDialog(int remainingAssignments)
        {
            string title = string.Format(Strings.DeviceAssignmentChangeTitle, AppInfo.Instance.Name);
            string message = string.Format(Strings.DeviceAssignmentChangeText,
                AppInfo.Instance.Name,
                AssignmentCheckResult.AssignedDeviceDto.GetUserFriendlyName(),
                new RepetitionIntervalEnumConverter().Convert(AssignmentCheckResult.DeviceAssignmentLimitsDto.RepetitionInterval),
                remainingAssignments,
                SynchronizationInfo.MphUserName,
                Company,
                DeviceInfo.Instance.GetUserFriendlyName());

            return DependencyService.Get<IDialogService>().ShowDialogAsync(title, message, Strings.Yes, Strings.No);
        }

        private Task<bool> ShowSynchronizationConfirmationDialog()
        {
            string title = Strings.SynchronizationOnAssignedDeviceTitle;
            string message = string.Format(Strings.SynchronizationOnAssignedDeviceText, AssignmentCheckResult.AssignedDeviceDto.GetUserFriendlyName());

            return DependencyService.Get<IDialogService>().ShowDialogAsync(title, message, Strings.Yes, Strings.No);
        }

        /// <summary>
        /// Returns whether numbering is transferred and whether a local resync of series and
        /// documents is needed. The user is asked only when the sale voucher series prefixes
        /// differ.
        /// </summary>
        private async Task<(bool transferNumericalSeriesAndSynchronizeDocuments, bool synchronizeInFullNumericalSeriesAndDocuments)> GetNumericalSeriesTransferSolution()
        {
            var numericalSeriesList = ContainerProvider.Resolve<INumericalSeriesRepository<NumericalSeriesMph>>().GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset.Now);

            // A choice is needed only if another device was assigned and some active series is
            // offline, meaning it is numbered on the device. Otherwise, numbering is transferred
            // and no full resync is forced.
            if (AssignmentCheckResult.AssignedDeviceDto != null && numericalSeriesList.Any(ns => !ns.IsOnline))
            {
                // If the previous device has no next number, the Unknown text is used and is then
                // compared against the prefix as it is.
                string lastUsedSaleVoucherDocumentNumber = AssignmentCheckResult.AssignedDeviceDto.SaleVoucherNextDocumentNumber ?? Strings.Unknown;
                string currentNextSaleVoucherDocumentNumber = Strings.Unknown;

                NumericalSeriesMph numericalSeries = numericalSeriesList.FirstOrDefault(ns => ns.DocumentType == NumericalSeriesDocumentType.SaleVoucher);
                if (numericalSeries != null)
                {
                    // Example: with a current prefix "PV" and a previous-device number "PV0042",
                    // the series count as the same. Numbering is transferred and a resync is
                    // requested, but documents and issue slips keep their last-sync dates, and no
                    // dialog is shown.
                    if (lastUsedSaleVoucherDocumentNumber.StartsWith(numericalSeries.PrefixNumber))
                    {
                        OldAndNewNumericalSeriesAreSame = true;
                        return (true, true);
                    }

                    // Reached only when the prefixes differ. If there is no sale voucher series,
                    // the dialog shows Unknown as the current number.
                    currentNextSaleVoucherDocumentNumber = numericalSeries.GetNextDocumentNumber();
                }

                string numericalSeriesMessage = string.Format(Strings.DeviceAssignmentNumericalSeriesText,
                        AssignmentCheckResult.AssignedDeviceDto.GetUserFriendlyName(),
                        currentNextSaleVoucherDocumentNumber,
                        lastUsedSaleVoucherDocumentNumber);

                // Transfer answers true and Preserve answers false; either way a local resync is
                // requested.
                var transferNumericalSeriesAndSynchronizeDocuments = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DeviceAssignmentNumericalSeriesTitle, numericalSeriesMessage, Strings.Transfer, Strings.Preserve).ConfigureAwait(false);
                return (transferNumericalSeriesAndSynchronizeDocuments, true);
            }

            return (true, false);
        }

        private string GetDeviceAssignmentExceededDialogMessage()
        {
            return string.Format(Strings.DeviceAssignmentExceededText,
                new RepetitionIntervalEnumConverter().Convert(AssignmentCheckResult.DeviceAssignmentLimitsDto.RepetitionInterval),
                AssignmentCheckResult.DeviceAssignmentLimitsDto.MaxRepetitionLimit,
                AppInfo.Instance.Name,
                AssignmentCheckResult.AssignedDeviceDto.GetUserFriendlyName());
        }

        /// <summary>
        /// Successful and already-assigned statuses return true, while both error statuses return
        /// false with an info dialog. Any other status throws.
        /// </summary>
        private async Task<bool> ResolveAssignmentResult(bool noAssignedDeviceYet, bool synchronizeNumericalSeriesAndDocuments)
        {
            bool showInfoDialog = false;
            bool assigned = false;

            string title = string.Empty;
            string message = string.Empty;
            switch (AssignmentResult.Status)
            {
                case CurrentDeviceAssignmentStatusEnum.SuccessfullyAssigned:
                case CurrentDeviceAssignmentStatusEnum.AlreadyAssigned:
                    // A first-time assignment returns true silently. The resync and the info
                    // dialog happen only when another device held the assignment.
                    if (!noAssignedDeviceYet)
                    {
                        if (synchronizeNumericalSeriesAndDocuments)
                        {
                            // Clearing the last synchronization dates makes the next sync of those
                            // agendas a full one. Documents and issue slips keep their dates when
                            // the old and new series share a prefix.
                            EnsureFullSynchronizationOfAgenda(AgendaType.NumericalSeries);
                            if (!OldAndNewNumericalSeriesAreSame)
                            {
                                EnsureFullSynchronizationOfAgenda(AgendaType.Document);
                                EnsureFullSynchronizationOfAgenda(AgendaType.IssueSlip);
                            }

                            // Local series are deleted before the re-import so that only the
                            // server's series remain. Sale vouchers and then issue slips are
                            // imported afterwards.
                            DeleteAllNumericalSeries();
                            await SynchronizeNumericalSeries().ConfigureAwait(false);
                            await ImportDocuments<SaleVoucherMphSyncManager>().ConfigureAwait(false);
                            await ImportDocuments<IssueSlipMphSyncManager>().ConfigureAwait(false);
                        }

                        showInfoDialog = true;
                        title = string.Format(Strings.DeviceAssignedTitle, AppInfo.Instance.Name);
                        message = string.Format(Strings.DeviceAssignedText,
                            AppInfo.Instance.Name,
                            DeviceInfo.Instance.GetUserFriendlyName(),
                            AssignmentCheckResult.AssignedDeviceDto.GetUserFriendlyName(),
                            SynchronizationInfo.MphUserName,
                            Company);
                    }

                    assigned = true;
                    break;

                case CurrentDeviceAssignmentStatusEnum.Error:
                case CurrentDeviceAssignmentStatusEnum.ErrorDeviceNotFound:
                    showInfoDialog = true;
                    title = string.Format(Strings.DeviceNotAssignedTitle, AppInfo.Instance.Name);
                    message = string.Format(Strings.DeviceNotAssignedText, AppInfo.Instance.Name);
                    break;

                case CurrentDeviceAssignmentStatusEnum.ErrorTransferLimitExceeded:
                    showInfoDialog = true;
                    title = string.Format(Strings.DeviceNotAssignedTitle, AppInfo.Instance.Name);
                    message = GetDeviceAssignmentExceededDialogMessage();
                    break;

                default:
                    // A status not handled above throws instead of returning a result.
                    throw new EnumValueNotImplementedException<CurrentDeviceAssignmentStatusEnum>(AssignmentResult.Status);
            }

            if (showInfoDialog)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(title, message, Strings.Ok, cancelButton: null).ConfigureAwait(false);
            }

            return assigned;
        }

        /// <summary>
        /// Removes the stored last-sync date of that agenda for the MPohoda sync type, so its next
        /// import has no date to start from.
        /// </summary>
        private void EnsureFullSynchronizationOfAgenda(AgendaType agendaType)
        {
            ContainerProvider.Resolve<SynchronizationHistoryRepository>().DeleteLastSynchronizationDate(agendaType, SyncTypeEnum.MPohoda);
        }

        private void DeleteAllNumericalSeries()
        {
            ContainerProvider.Resolve<NumericalSeriesMphRepository>().DeleteAll();
        }

        /// <summary>
        /// Failures are logged and swallowed, so a failed re-import does not change the assignment
        /// result. The Progress instance has no handler, so its messages are discarded.
        /// </summary>
        private async Task SynchronizeNumericalSeries()
        {
            try
            {
                var numericalSeriesImportManager = new NumericalSeriesMphImportManager();
                numericalSeriesImportManager.Initialize(SynchronizationInfo);
                await numericalSeriesImportManager.ProcessImportAsync(new Progress<string>()).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                ExceptionService.LogException(e);
            }
        }

        /// <summary>
        /// Handles errors and progress the same way as the series import. A new manager of the
        /// given type is created on every call, which is why the type needs a parameterless
        /// constructor.
        /// </summary>
        private async Task ImportDocuments<TImportManager>() where TImportManager : IDocumentMphImportManager, new()
        {
            try
            {
                var documentImportManager = new TImportManager();
                documentImportManager.Initialize(SynchronizationInfo);
                await documentImportManager.ProcessImportAsync(new Progress<string>()).ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                ExceptionService.LogException(e);
            }
        }
    }
}
