/*
 * Collects a transaction date, a terminal id and the last four card digits, and joins them into a
 * variable symbol. The symbol goes back to the previous page as the "VariableSymbol" navigation
 * parameter. The date arrives through OnNavigatedTo as a "DateOfTransaction" parameter, and the
 * terminal id is prefilled from the cached company settings in the constructor. The form always
 * reports itself as dirty, so the back button and app-close requests both ask the user to confirm
 * discarding changes.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Navigation;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    internal class DocumentPaymentEditPageViewModel : BindableBase, IDirtyFlagSupport, INavigatedAware
    {
        #region Properties

        private INavigationService NavigationService { get; }
        
        private DateTime dateOfTransaction;
        public DateTime DateOfTransaction
        {
            get { return dateOfTransaction; }
            set
            {
                // The equality check stops a rebind of the same value from raising PropertyChanged
                // again.
                if (dateOfTransaction != value)
                {
                    dateOfTransaction = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string terminalId;
        public string TerminalId
        {
            get { return terminalId; }
            set
            {
                if (terminalId != value)
                {
                    terminalId = value;
                    RaisePropertyChanged();
                }
            }
        }

        private string creditCardLastFourNumbers;
        public string CreditCardLastFourNumbers
        {
            get { return creditCardLastFourNumbers; }
            set
            {
                if (creditCardLastFourNumbers != value)
                {
                    creditCardLastFourNumbers = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Order: date of the transaction (yyyyMMdd), then the terminal id and the last four digits of the card.
        /// 20141217123456789. 
        /// Example: yyyyMMdd = 20141217, TerminalId = 12345, CreditCardNumber = 6789
        /// </summary>
        private string VaribleSymbol => DateOfTransaction.ToString("yyyyMMdd") + (TerminalId ?? string.Empty) + (CreditCardLastFourNumbers ?? string.Empty);

        #endregion Properties

        public DocumentPaymentEditPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
            // Only the starting value comes from the settings cache; any later assignment through
            // the bound property replaces it before saving.
            TerminalId = CompanyCacheProvider.Settings.TerminalErcId;
        }

        #region Commands

        private DelegateCommand saveVariableSymbolCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand SaveVariableSymbolCommand => saveVariableSymbolCommand ?? (saveVariableSymbolCommand = new DelegateCommand(ExecuteSaveVariableSymbolCommand));

        private async void ExecuteSaveVariableSymbolCommand()
        {
            // The symbol is computed from the current field values at the moment of saving. The
            // key must match the one the receiving page reads from its navigation parameters.
            var navParams = new NavigationParameters { { "VariableSymbol", VaribleSymbol } };
            await NavigationService.NavigateBackAsync(navParams);
        }

        #endregion Commands

        #region INavigated

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without this parameter the date stays default(DateTime), which formats as 00010101
            // at the start of the symbol.
            if (parameters.ContainsKey(nameof(DateOfTransaction)))
            {
                // The stored value must be a DateTime; any other type makes the unboxing cast
                // throw InvalidCastException.
                DateOfTransaction = (DateTime)parameters[nameof(DateOfTransaction)];
            }
        }

        #endregion INavigated

        #region IDirtyFlagSupport

        /// <summary>
        /// Because this is constant, every exit by back button or app close goes through the
        /// discard prompt.
        /// </summary>
        public bool IsFormDirty => true;

        public string ExistingChangesWarning => Strings.NonSavedChanges;

        /// <summary>
        /// The exit check never blocks, so the discard prompt is the only gate.
        /// </summary>
        public Task<bool> IsExitAllowedCheck()
        {
            return Task.FromResult(true);
        }

        public async Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult)
        {
        }

        /// <summary>
        /// Cancel ends the method and keeps the page open. OK navigates back without parameters, so
        /// no variable symbol is returned.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            var dialogService = DependencyService.Get<IDialogService>();
            if (!await dialogService.ShowDialogAsync(Strings.DiscardChanges, ExistingChangesWarning, Strings.Ok, Strings.Cancel))
            {
                return;
            }

            await NavigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Returns true only when the user confirms discarding changes in the dialog.
        /// </summary>
        public async Task<bool> OnCloseAppRequested()
        {
            var dialogService = DependencyService.Get<IDialogService>();
            if (!await dialogService.ShowDialogAsync(Strings.DiscardChanges, ExistingChangesWarning, Strings.Ok, Strings.Cancel))
            {
                return false;
            }

            return true;
        }

        #endregion IDirtyFlagSupport

        #region IMenuViewModel

        public async Task OnMenuClicked()
        {
        }

        #endregion
    }
}
