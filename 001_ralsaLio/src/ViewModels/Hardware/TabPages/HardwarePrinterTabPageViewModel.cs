/*
 * Manages the printer tab: a list of printers ordered by alias, the selected printer, and a queue
 * of printer Ids deleted in the UI. Deletions and selection changes stay in memory until
 * ExecuteSaveViewModelState, which deletes the queued Ids from the repository, writes the selected
 * Id into the parent's Settings and publishes SettingsChangedEvent when that Id changed. Tapping a
 * printer either opens its detail page directly, when only one printer exists, or shows an action
 * sheet with edit or detail and, for editable users, delete. Coming back from the detail page with
 * "PrinterWasCreatedOrUpdated" reloads that printer and merges it into the list. In this file
 * PrinterList is only replaced with a new ordered list, never changed in place, so every change
 * raises notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Models.Extensions;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Hardware.Tabs;
using Prism.Commands;
using Newtonsoft.Json;

using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.Controls;
using ralsaLio.Models;
using ralsaLio.Navigation;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils.Extensions;
using Velsara.Print.Constants;
using ralsaLio.Events;
using ralsaLio.Services;
using ralsaLio.Providers;
using ralsaLio.Api.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Hardware.TabPages
{
    [BindViewModelToView(typeof(HardwarePrinterTabPage))]
    public class HardwarePrinterTabPageViewModel : EditableTabPageViewModelBase<HardwarePageViewModel>
    {
        private PrinterRepository printerRepository;
        private PrinterRepository PrinterRepository => printerRepository ??= ContainerProvider.Resolve<PrinterRepository>();

        private Printer selectedPrinter;
        private List<Printer> printerList;
        /// <summary>
        /// Ids removed from the list but not yet deleted from the repository; emptied on save.
        /// </summary>
        private List<Guid> deletedPrinterGuidList;

        public Printer SelectedPrinter
        {
            // On first read the selection comes from a copy of the cached printer, or else the
            // first printer in the list, which is null for an empty list.
            get => selectedPrinter ??= GetSelectedPrinter();
            set
            {
                // Null is ignored, so the selection cannot be cleared through this setter; in
                // AddOrUpdatePrinter a FirstOrDefault that finds nothing leaves the old selection
                // in place.
                if (value == null)
                    return;

                selectedPrinter = value;
                RaisePropertyChanged();
            }
        }

        public List<Printer> PrinterList
        {
            // Loaded from the repository, already ordered by alias, on first access.
            get => printerList ??= new List<Printer>(PrinterRepository.GetAllOrderedByAlias());
            set
            {
                // List equality is by reference, so assigning any new list always notifies.
                if (Equals(printerList, value))
                    return;

                printerList = value;
                RaisePropertyChanged();
            }
        }

        private List<Guid> DeletedPrinterGuidList => deletedPrinterGuidList ??= new List<Guid>();

        private DelegateCommand<Printer> selectPrinterCommand;

        public DelegateCommand<Printer> SelectPrinterCommand =>
            selectPrinterCommand ??= new DelegateCommand<Printer>(
                    ExecuteSelectPrinter, CanExecuteSelectPrinter)
                .ObservesProperty(() => IsBusy);

        private DelegateCommand createNewPrinterCommand;

        public DelegateCommand CreateNewPrinterCommand =>
            createNewPrinterCommand ??= new DelegateCommand(
                    ExecuteCreateNewPrinter, CanExecuteCreateNewPrinter)
                .ObservesProperty(() => IsBusy);
        
        /// <summary>
        /// Dirty when the base is dirty, deletions are queued, or the selection differs from the
        /// saved Id. For example, saved Id A and selected printer B makes the tab dirty with no
        /// other edits.
        /// </summary>
        public override bool IsFormDirty => base.IsFormDirty ||
            DeletedPrinterGuidList.Count > 0 ||
            (SelectedPrinter != null && SelectedPrinter.Id != ParentViewModel.Settings.SelectedPrinterId);

        public bool IsEditable => !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;

        public HardwarePrinterTabPageViewModel(HardwarePageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        private Printer GetSelectedPrinter()
        {
            // The JSON round trip gives a copy separate from the cache; a null cached printer
            // serializes to "null" and deserializes to null, which selects the first listed
            // printer instead.
            return JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(CompanyCacheProvider.Printer)) ??
                PrinterList.FirstOrDefault();
        }

        private bool CanExecuteCreateNewPrinter()
        {
            return IsEditable && !IsCurrentlyBusy();
        }

        private async void ExecuteCreateNewPrinter()
        {
            // Checked again on execution because the command may be invoked while a busy action is
            // still running.
            if (IsCurrentlyBusy())
                return;

            // The busy state lasts until navigation completes and the using scope disposes it.
            using var doWithBusyAction = DoWithBusyAction();

            await ParentViewModel.NavigationService.NavigateToAsync("HardwarePrinterDetailPage");
        }

        private bool CanExecuteSelectPrinter(Printer printer)
        {
            return !IsCurrentlyBusy();
        }

        private async void ExecuteSelectPrinter(Printer printer)
        {
            if (IsCurrentlyBusy())
                return;

            using var doWithBusyAction = DoWithBusyAction();

            // With exactly one printer the action sheet is skipped, and delete is offered only on
            // the action sheet, so the last printer cannot be deleted here.
            if (PrinterList.Count == 1)
            {
                await ShowDetail(printer.Id);
                return;
            }

            var actionSheetButtonFactories = new List<ActionSheetButtonFactory>();

            AddShowDetailCommandToActionSheet(printer, actionSheetButtonFactories);
            AddDeleteCommandToActionSheet(printer, actionSheetButtonFactories);

            var actionSheetButtons = new CancelableActionSheetButtons();
            actionSheetButtons.AddRange(actionSheetButtonFactories.Select(a => a.ToActionSheetButton()));

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(printer.Alias, actionSheetButtons.ToArray());
        }

        private void AddShowDetailCommandToActionSheet(
            Printer printer,
            List<ActionSheetButtonFactory> actionSheetButtonFactories)
        {
            // The label is Edit for editable users and Detail otherwise; the lambda returns an
            // unstarted Task that wraps the navigation.
            var showDetailCommand = new ActionSheetButtonFactory(
                IsEditable ? Strings.Edit : Strings.Detail,
                () => new Task(async () => await ShowDetail(printer.Id)
            ));

            actionSheetButtonFactories.Add(showDetailCommand);
        }

        private void AddDeleteCommandToActionSheet(
            Printer printer,
            List<ActionSheetButtonFactory> actionSheetButtonFactories)
        {
            // Delete is offered only to users who can edit.
            if (!IsEditable)
                return;

            var deleteCommand = new ActionSheetButtonFactory(Strings.Delete, () => new Task(async () => await DeletePrinter(printer.Id)));
            actionSheetButtonFactories.Add(deleteCommand);
        }

        private async Task ShowDetail(Guid printerId)
        {
            // Cancels the previous source and installs a new one; the token passed to Task.Run
            // stops the work from starting if it is cancelled first.
            BusyActionCancellationTokenSource?.Cancel();
            BusyActionCancellationTokenSource = new CancellationTokenSource();

            await Task.Run(async () =>
            {
                if (!BusyActionCancellationTokenSource.IsCancellationRequested)
                {
                    // The detail page receives the printer Id under the "IsPrinterBeingEdited"
                    // key.
                    var parameters = new Prism.Navigation.NavigationParameters
                    {
                        { "IsPrinterBeingEdited", printerId }
                    };

                    // The work runs on a thread-pool thread, so navigation is sent back to the
                    // main thread.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                        await ParentViewModel.NavigationService.NavigateToAsync("HardwarePrinterDetailPage", parameters);
                    });
                }
            }, BusyActionCancellationTokenSource.Token);
        }

        private Task DeletePrinter(Guid printerId)
        {
            // Captured before the list changes, because the deleted object is not in the new list.
            bool isPrinterSelected = SelectedPrinter.Id == printerId;
            
            DeletedPrinterGuidList.Add(printerId);
            // Works on a JSON copy and then replaces the list, so PrinterList notifies; the
            // repository is not touched until save.
            List<Printer> printers = JsonConvert.DeserializeObject<List<Printer>>(JsonConvert.SerializeObject(PrinterList));
            printers.RemoveWhere(x => x.Id == printerId);
            
            OrderPrintersAndSetPrinterList(printers);

            if (isPrinterSelected)
                SelectedPrinter = PrinterList.First();

            return Task.CompletedTask;
        }

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        public override Task ExecuteSaveViewModelState()
        {
            if (DeletedPrinterGuidList.Count > 0)
            {
                // All queued deletions go to the repository in one call, then the queue is emptied
                // so IsFormDirty no longer counts them.
                PrinterRepository.DeleteEntitiesByGuid(DeletedPrinterGuidList);
                DeletedPrinterGuidList.Clear();

                AppCenterEventService.InvokeEvent(new AppCenterPrinterSettingsEventParams(AppCenterPrinterSettingsEventParams.PrinterSettingsAction.Delete));
            }

            Guid previouslySelectedPrinterId = ParentViewModel.Settings.SelectedPrinterId;
            // Without a selected printer the previous Id is kept, so the saved Id is never set to
            // null.
            ParentViewModel.Settings.SelectedPrinterId = SelectedPrinter?.Id ?? previouslySelectedPrinterId;

            if (previouslySelectedPrinterId != ParentViewModel.Settings.SelectedPrinterId)
                EventSystem.Publish<SettingsChangedEvent>();

            return Task.CompletedTask;
        }

        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            if (parameters.ContainsKey("PrinterWasCreatedOrUpdated"))
            {
                AddOrUpdatePrinter(parameters);
            }
        }

        private void AddOrUpdatePrinter(Prism.Navigation.INavigationParameters parameters)
        {
            // The parameter value must be a Guid; the cast throws otherwise.
            var printerId = (Guid) parameters["PrinterWasCreatedOrUpdated"];
            
            // Whether the Id is already in the list decides between an add and an update.
            var printerBeforeUpdate = PrinterList.FirstOrDefault(x => x.Id == printerId);
            // Loaded fresh from the repository so the list holds the saved values.
            var newOrUpdatedPrinter = PrinterRepository.Get(printerId);

            var printers = 
                JsonConvert.DeserializeObject<List<Printer>>(JsonConvert.SerializeObject(PrinterList));

            AppCenterPrinterSettingsEventParams.PrinterSettingsAction printerAction;
            
            if (printerBeforeUpdate == null)
            {
                printerAction = AppCenterPrinterSettingsEventParams.PrinterSettingsAction.Add;
                printers.Add(newOrUpdatedPrinter);
                OrderPrintersAndSetPrinterList(printers);
            }
            else
            {
                printerAction = AppCenterPrinterSettingsEventParams.PrinterSettingsAction.Update;
                // The Id is kept because the list objects are replaced; selection is restored by
                // finding the new object with that Id.
                Guid previouslySelectedPrinterId = SelectedPrinter.Id;
                
                printers.RemoveWhere(x => x.Id == printerId);
                printers.Add(newOrUpdatedPrinter);
                
                OrderPrintersAndSetPrinterList(printers);
                
                SelectedPrinter = PrinterList.FirstOrDefault(x => x.Id == previouslySelectedPrinterId);
                
                // Compared with the saved Settings Id, not the in-memory selection, so only
                // changes to the printer in use publish PrinterChangedEvent.
                if (ParentViewModel.Settings.SelectedPrinterId == printerId)
                {
                    EventSystem.Publish<PrinterChangedEvent>();
                }
            }

            // The analytics event records the action with the printer's port and format.
            AppCenterEventService.InvokeEvent(new AppCenterPrinterSettingsEventParams(printerAction, newOrUpdatedPrinter.Port, newOrUpdatedPrinter.Format));
        }

        private void OrderPrintersAndSetPrinterList(IEnumerable<Printer> printers)
        {
            var orderedPrinters = printers.GetPrintersOrderedByAlias();
            // Wrapping the result in a new list makes the setter's reference check always notify.
            PrinterList = new List<Printer>(orderedPrinters);
        }
    }
}
