/*
 * Confirms saving an in-progress document as a delayed document, or cancels back. OnNavigatedTo
 * takes the document from the navigation parameters; the create command writes it with its items
 * and payments, clears the stored document app properties and navigates back with a return flag.
 * Both commands are disabled while IsBusy is set, and creation also needs the
 * DelayedDocumentSecured setting, whose changes re-evaluate the create command through a weak
 * handler attached to Settings.
 */
using System;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Helpers;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using Prism.AppModel;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using ralsaLio.AppProperties;
using ralsaLio.Api.Services;

namespace ralsaLio.ViewModels
{
    public class DelayedDocumentPageViewModel : BindableBase, INavigatedAware, IViewModelWithNavigationService
    {
        /// <summary>
        /// The handler delegate is created once in the constructor and kept here, so the same
        /// instance is passed each time Settings is set.
        /// </summary>
        private readonly Action<object, System.ComponentModel.PropertyChangedEventArgs> settingsPropertyChanged;
        private DelayedDocument delayedDocument;
        protected readonly DelayedDocumentRepository DelayedDocumentRepository;
        private Settings settings;
        private bool isBusy;

        public DelayedDocumentPageViewModel(INavigationService navigationService,
            DelayedDocumentRepository delayedDocumentRepository)
        {
            settingsPropertyChanged = OnSettingsPropertyChanged;

            NavigationService = navigationService;
            DelayedDocumentRepository = delayedDocumentRepository;

            // Assigned before the commands are built; CanExecuteCreateDelayedDocumentCommand reads
            // Settings and expects it to be set.
            Settings = CompanyCacheProvider.Settings;
            // ObservesProperty re-evaluates CanExecute whenever IsBusy raises a change.
            CreateDelayedDocumentCommand = new DelegateCommand(ExecuteCreateDelayedDocument, CanExecuteCreateDelayedDocumentCommand)
                .ObservesProperty(() => IsBusy);
            CancelDelayedDocumentCommand = new DelegateCommand(ExecuteCancelDelayedDocument, CanExecuteCancelDelayedDocument)
                .ObservesProperty(() => IsBusy);
        }

        public INavigationService NavigationService { get; }

        public DelayedDocument DelayedDocument
        {
            get
            {
                return delayedDocument;
            }
            set
            {
                delayedDocument = value; RaisePropertyChanged();
            }
        }

        private Settings Settings
        {
            get => settings;
            set
            {
                settings = value;

                // A null value attaches no handler; each non-null assignment attaches one.
                if (settings == null) return;

                settings.PropertyChanged += WeakRefEventAggregator.AddHandler<System.ComponentModel.PropertyChangedEventHandler>(settings, settingsPropertyChanged);
            }
        }

        private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only DelayedDocumentSecured affects a command, so other settings changes are
            // ignored.
            if (e.PropertyName == nameof(Settings.DelayedDocumentSecured))
            {
                CreateDelayedDocumentCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Notifies only on a real change, which in turn re-evaluates both commands that
                // observe IsBusy.
                if (isBusy != value)
                {
                    isBusy = value; RaisePropertyChanged();
                }
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Expects the document under the key named DelayedDocument.
            DelayedDocument = (DelayedDocument)parameters[nameof(DelayedDocument)];
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        #region Commands and their methodes

        #region CreateDelayedDocumentCommand

        public DelegateCommand CreateDelayedDocumentCommand { get; set; }

        bool CanExecuteCreateDelayedDocumentCommand()
        {
            return !IsBusy && Settings.DelayedDocumentSecured;
        }

        async void ExecuteCreateDelayedDocument()
        {
            // IsBusy disables both commands during the work, and the finally block clears it on
            // every exit, including the early return and exceptions.
            IsBusy = true;
            try
            {
                // A document whose Id is already stored is not inserted again; the duplicate is
                // logged and the page stays open.
                if (DelayedDocumentRepository.Exists(DelayedDocument.Id))
                {
                    ExceptionService.LogException(new Exception("DelayedDocument with same Id already exists in database."));
                    return;
                }


                // The delay timestamp takes the local time with its offset just before the insert.
                DelayedDocument.DelayDate = DateTimeOffset.Now;
                DelayedDocumentRepository.InsertDocumentWithItemsAndPayments(DelayedDocument);

                // Runs only after the insert returns; if the insert throws, clearing and
                // navigation are both skipped.
                await ContainerProvider.Resolve<IDocumentAppPropertiesService>().ClearAppPropertiesAsync();

                // The ReturnFromDelayedDocumentPage flag tells the previous page the document was
                // saved; cancelling navigates back without it.
                await NavigationService.NavigateBackAsync(new NavigationParameters
                {
                    { "ReturnFromDelayedDocumentPage", true }
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion CreateDelayedDocumentCommand

        #region CancelDelayedDocumentCderCommand

        public DelegateCommand CancelDelayedDocumentCommand { get; set; }

        bool CanExecuteCancelDelayedDocument()
        {
            return !IsBusy;
        }

        async void ExecuteCancelDelayedDocument()
        {
            IsBusy = true;
            try
            {
                // Goes back without saving anything; IsBusy keeps both commands disabled until
                // navigation completes.
                await NavigationService.NavigateBackAsync();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion CancelDelayedDocument

        #endregion Commands and their methodes
    }
}
