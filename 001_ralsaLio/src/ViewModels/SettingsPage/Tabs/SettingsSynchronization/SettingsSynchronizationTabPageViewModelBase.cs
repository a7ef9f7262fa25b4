/*
 * Base for synchronization settings tabs, providing a guarded delete of the active company unit.
 * The command first asks for confirmation. It then counts unsynchronized documents, using the
 * predicate each subclass supplies, plus delayed documents, and asks again if any exist. Next it
 * runs the subclass's DoBeforeCompanyDeleting step and removes the unit on a background task.
 * Finally it publishes CompanyClosedEvent, reports success and navigates to the initial page. A
 * "no" answer or a false step ends the sequence without a message, and IsBusy is held throughout.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization
{
    using Resources = ralsaLio.Resources.Strings;

    public abstract class SettingsSynchronizationTabPageViewModelBase : SettingsTabPageViewModelBase
    {
        protected SettingsSynchronizationTabPageViewModelBase(SettingsPageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        #region DeleteCompanyUnitCommand

        private Prism.Commands.DelegateCommand deleteCompanyUnitCommand;

        /// <summary>
        /// Enabled only when not busy, the parent page is editable and
        /// Settings.DeleteRecordsSecured is true; ObservesProperty re-checks both observed
        /// properties.
        /// </summary>
        public Prism.Commands.DelegateCommand DeleteCompanyUnitCommand =>
            this.deleteCompanyUnitCommand ?? (
                this.deleteCompanyUnitCommand = new Prism.Commands.DelegateCommand(ExecuteDeleteCompanyUnitCommand, CanExecuteDeleteCompanyUnitCommand)
                    .ObservesProperty(() => IsBusy)
                    .ObservesProperty(() => this.Settings.DeleteRecordsSecured)
            );

        /// <summary>
        /// The checks come before DeleteCompany, so nothing is removed until all confirmations
        /// pass. Every early return still reaches finally, which clears IsBusy and BusyMessage.
        /// </summary>
        private async void ExecuteDeleteCompanyUnitCommand()
        {
            IsBusy = true;

            try
            {
                //potvrzení smazání
                if (await ConfirmCompanyDeleting() == false)
                    return;

                //varování o nesynchronizovaných dokladech
                if (await WarnAndConfirmIfNonsynchronizedDocumentsExist() == false)
                    return;

                //dalši operace před smazáním
                if (await DoBeforeCompanyDeleting() == false)
                    return;

                //mazání firmy
                RemoveCompanyResult result = await DeleteCompany();

                // A failed result with no exception ends silently; the error dialog appears only
                // when the remover reported an exception.
                if (result.Success == false)
                {
                    if(result.Exception != null)
                        await ShowDeleteCompanyError();

                    return;
                }

                //spuštění události, že se zavrela databáze
                EventSystem.Publish<CompanyClosedEvent>();

                // Reached only after a successful removal; subclasses may override the success
                // text.
                string successMessage = GetDeleteCompanySuccessMessage();

                //uozmněni uživateli o úspěšném mazání
                await ShowDeleteCompanyResult(successMessage);

                //otevření dalši stránky
                await OpenInitialPage();
            }
            catch(Exception ex)
            {
                ExceptionService.LogException(ex);
                await ShowDeleteCompanyError();
            }
            finally
            {
                IsBusy = false;
                BusyMessage = null;
            }
        }

        private bool CanExecuteDeleteCompanyUnitCommand()
        {
            return IsBusy == false && ParentViewModel.IsEditable && this.Settings.DeleteRecordsSecured;
        }

        protected virtual string GetDeleteCompanySuccessMessage()
        {
            return Resources.CompanyUnitDeleteSuccess;
        }

        private async Task<bool> ConfirmCompanyDeleting()
        {
            string companyName = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.NameAndCashBoxName;
            IDialogService dialogService = DependencyService.Get<IDialogService>();

            return await dialogService.ShowDialogAsync(Resources.Warning, string.Format(Resources.CanDeleteCompany, companyName), Resources.Yes, Resources.No);
        }

        /// <summary>
        /// Counts regular documents and issue slips that match the subclass predicate, plus all
        /// delayed documents. With 3 unsynchronized and 2 delayed, the message gets two lines
        /// joined by a newline; with 0 unsynchronized only the delayed line appears. With nothing
        /// pending, no dialog is shown and true is returned.
        /// </summary>
        private async Task<bool> WarnAndConfirmIfNonsynchronizedDocumentsExist()
        {
            int docCount = 0;

            docCount += ContainerProvider.Resolve<IDocumentRepository<Document, DocumentItem>>().GetCount(this.NotSynchronizedDocumentPredicate);
            docCount += ContainerProvider.Resolve<IDocumentRepository<IssueSlip, IssueSlipItem>>().GetCount(this.NotSynchronizedDocumentPredicate);

            var delayedDocs = ContainerProvider.Resolve<DelayedDocumentRepository>().GetQuery().Count();

            if (docCount + delayedDocs > 0)
            {
                var criticaldocs = string.Empty;

                if (docCount > 0) criticaldocs += $"- {docCount} nesynchronizováno";
                if (string.IsNullOrEmpty(criticaldocs) == false) criticaldocs += Environment.NewLine;
                if (delayedDocs > 0) criticaldocs += $"- {delayedDocs} odloženo";

                IDialogService dialogService = DependencyService.Get<IDialogService>();

                if (await dialogService.ShowDialogAsync(Resources.Notification,
                    string.Format(Resources.CanContinueDeleteCompanyUnit, criticaldocs),
                    Resources.Yes, Resources.No) == false)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Decides which documents the delete warning counts as unsynchronized; each subclass
        /// supplies its own sync-status rule.
        /// </summary>
        protected abstract Func<IDocument, bool> NotSynchronizedDocumentPredicate { get; }

        /// <summary>
        /// Sets the busy text first, then runs the removal on the thread pool; the active unit is
        /// resolved inside that task.
        /// </summary>
        private Task<RemoveCompanyResult> DeleteCompany()
        {
            this.BusyMessage = Resources.CompanyUnitDeleting;

            return Task.Run<RemoveCompanyResult>(async () =>
            {
                return await ContainerProvider.Resolve<ICompanyUnitRemover>().RemoveCompanyUnit(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit);
            });
        }

        protected virtual Task ShowDeleteCompanyResult(string successMessage)
        {
            return DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Notification, successMessage, Resources.Ok);
        }

        private Task OpenInitialPage()
        {
            return this.ParentViewModel.NavigationService.NavigateToAsync($"../{ContainerProvider.Resolve<IInitPageProvider>().GetInitPageName()}");
        }

        private Task ShowDeleteCompanyError()
        {
            return DependencyService.Get<IDialogService>().ShowDialogAsync(Resources.Error, Resources.CompanyUnitDeleteError, Resources.Ok);
        }

        #endregion

        /// <summary>
        /// Last veto before removal: returning false cancels the delete with no message from this
        /// class.
        /// </summary>
        protected abstract Task<bool> DoBeforeCompanyDeleting();

        
    }
}
