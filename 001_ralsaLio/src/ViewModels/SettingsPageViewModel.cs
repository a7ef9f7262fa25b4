/*
 * Backs the settings page by copying the active company's cached Settings into bindable fields,
 * checking them on save, and writing them back through SettingsRepository and the application
 * service's stores for credentials and passwords. The constructor resolves the repositories, takes
 * Company and Settings from CompanyCacheProvider, and runs InitSettingsForm, which fills the
 * lists, operations, certificate info, sync flags and stored passwords. Derived visibility and
 * colour properties are refreshed by raising their names whenever a backing value changes.
 * OnPropertyChanged and OnSettingsPropertyChanged react to toggles with dialogs that may switch
 * them back. IsFormDirty compares the form with freshly loaded saved settings, IsExitAllowedCheck
 * keeps the page open while a PIN is still required, and ExecuteResetApp backs up and then wipes
 * company data.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories;
using ralsaLio.Repositories.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.Browser;
using ralsaLio.Utils;
using ralsaLio.Validators;
using ralsaLio.ViewModels.Interfaces;
using ralsaLio.Views;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using Velsara.Eet.Clients;
using Velsara.Eet.Models;
using Velsara.Eet.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    #region Téma [ViewModely]
    /// <summary>
    /// Holds both the editable Settings instance and a set of shadow fields (EET flags, passwords,
    /// sync-type flags, selected operation) that are copied into Settings only on save or in the
    /// dirty check. Setters raise change notifications for the dependent computed properties as
    /// well as for themselves, because the computed properties have no backing fields of their own.
    /// </summary>
    public class SettingsPageViewModel : BindableBase, IDirtyFlagSupport, INavigatedAware, IBusyFlagSupport
    {
        #region Atributy
        /// <summary>
        /// Akce k události zpětného volání při změně nastavení
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> settingsPropertyChangedAction;
        /// <summary>
        /// Replaced as a whole by LoadCertificateInfo; its IsChosen flag decides whether the EET
        /// fields are checked on save and which alias is stored.
        /// </summary>
        private CertificateInfo eetCertificateInfo;
        private DateTime certificateValidityDate;
        private CertificateValidityState certificateValidityState;
        private bool eetIsSimplifiedSaleMode;
        private bool isCashRegisterIdValid;
        private bool isEetBusinessPremisesIdValid;
        private string confirmPin;
        private bool eetIsVerificationSendingMode;
        private bool isEetUsed;
        private Settings settings;
        private string serverUserName;
        private string serverPassword;
        private string mphUserName;
        private string saleVoucherDefaultPaymentMethodName;
        private string otherAgendasDefaultPaymentMethodName;
        private bool isPackageSyncType;
        private bool isMServerSyncType;
        private bool isMPohodaSyncType;
        private bool isBusy;
        private string busyMessage;
        private string syncText;
        private string financialAdministrationServer;
        /// <summary>
        /// Flags-style value: validation ORs one bit per failing field, so the view can highlight
        /// several invalid entries at once.
        /// </summary>
        private SettingsInvalidValue settingsInvalidValue;
        private string backupPassword;
        private string confirmBackupPassword;
        /// <summary>
        /// The backup password loaded from storage at init and after each save; a non-empty value
        /// switches the form from entering a new password to the change/cancel mode.
        /// </summary>
        private string oldBackupPassword;
        private bool isBackupPasswordValid;
        private bool isBackupPasswordChanged;
        private bool isBackupPasswordActivated;
        /// <summary>
        /// The stored package password, used the same way as oldBackupPassword to choose between
        /// the new-password and the change-password layouts.
        /// </summary>
        private string oldPackagePassword;
        private string packagePassword;
        private string confirmPackagePassword;
        private bool isPackagePasswordValid;
        private bool isPackagePasswordChanged;
        private string packageDirectory;
        /// <summary>
        /// Always holds a placeholder entry with PhId -1 at index 0, inserted by the Operations
        /// setter.
        /// </summary>
        private List<Operation> operations;
        private int? selectedOperationPhId;
        private bool isIssuedUsed;
        /// <summary>
        /// Created lazily by the matching property getters; the constructor does not create these
        /// commands.
        /// </summary>
        private DelegateCommand selectBackupDirectoryCommand;
        private DelegateCommand selectPackageDirectoryCommand;
        private DelegateCommand changeBackupPasswordCommand;
        private DelegateCommand changePackagePasswordCommand;
        private DelegateCommand invalidCertificateLinkCommand;
        #endregion

        #region Atributy pro nahrazení konstruktorové injekce
        /// <summary>
        /// Resolved from ContainerProvider in the constructor instead of being injected through its
        /// parameters.
        /// </summary>
        protected readonly SettingsRepository SettingsRepository;
        protected readonly SaleVoucherRepository SaleVoucherRepository;
        protected readonly CompanyRepository CompanyRepository;
        protected readonly DelayedDocumentRepository DelayedDocumentRepository;
        #endregion

        #region vlastnosti
        /// <summary>
        /// Navigační služba
        /// </summary>
        private INavigationService NavigationService { get; }
        /// <summary>
        /// Aplikační služba
        /// </summary>
        protected IApplicationService ApplicationService { get; set; }
        /// <summary>
        /// List typu plátce
        /// </summary>
        public IEnumerable<ComboListItem> PayerTypeList { get; set; }
        /// <summary>
        /// List typu jednotkových cen
        /// </summary>
        public IEnumerable<ComboListItem> UnitPriceTypeList { get; set; }
        /// <summary>
        /// Informace o certifikátu
        /// </summary>
        public CertificateInfo EetCertificateInfo
        {
            get { return eetCertificateInfo; }
            set
            {
                // Raises the visibility flag as well, because IsCertificateValidityDateVisible
                // reads IsChosen from this object.
                eetCertificateInfo = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsCertificateValidityDateVisible));
                // With no certificate chosen, the premises id is no longer required, so its
                // invalid state and red border are cleared.
                if (!eetCertificateInfo.IsChosen)
                {
                    IsEetBusinessPremisesIdValid = true;
                }
                // Uses the current validity state, which can still describe the previous
                // certificate until CheckCertificateValidity sets a new one; the state setter then
                // recomputes the date again.
                SetCertificateValidityDate(eetCertificateInfo, CertificateValidityState);
            }
        }
        /// <summary>
        /// Příznak viditelnosti data platnosti certifikátu
        /// </summary>
        public bool IsCertificateValidityDateVisible => EetCertificateInfo != null && EetCertificateInfo.IsChosen;
        /// <summary>
        /// Datum platnosti certifikátu
        /// </summary>
        public DateTime CertificateValidityDate
        {
            get { return certificateValidityDate; }
            set
            {
                // The equality check skips the notification when a recomputation yields the same
                // date.
                if (certificateValidityDate != value)
                {
                    certificateValidityDate = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Nastavuje validitu certifikátu
        /// </summary>
        private CertificateValidityState CertificateValidityState
        {
            get { return certificateValidityState; }
            set
            {
                // A change recomputes the shown date, because NotStarted shows ValidFrom while
                // Valid, Expired and AlmostExpired show ValidTo.
                if (certificateValidityState != value)
                {
                    certificateValidityState = value;
                    // Reads the current EetCertificateInfo, so the date stays consistent whichever
                    // of the certificate or the state changes last.
                    SetCertificateValidityDate(EetCertificateInfo, certificateValidityState);
                    // The colour and link visibility are derived only from this state, so they are
                    // refreshed here instead of in their own getters.
                    RaisePropertyChanged(nameof(CertificateValidityDateColor));
                    RaisePropertyChanged(nameof(IsInvalidCertificateLinkVisible));
                }
            }
        }
        /// <summary>
        /// Barva popisku "Datum platnosti"
        /// </summary>
        public Color CertificateValidityDateColor
        {
            get
            {
                // Unknown and Valid give black, NotStarted and Expired give red, and AlmostExpired
                // gives a custom RGB colour; an enum value not listed throws.
                switch (CertificateValidityState)
                {
                    case CertificateValidityState.Unknown:
                    case CertificateValidityState.Valid:
                        return Color.Black;
                    case CertificateValidityState.NotStarted:
                    case CertificateValidityState.Expired:
                        return Color.Red;
                    case CertificateValidityState.AlmostExpired:
                        return Color.FromRgb(255, 174, 0);
                    default:
                        throw new NotImplementedException();
                }
            }
        }
        /// <summary>
        /// Viditelnost linku o certifikátu
        /// </summary>
        public bool IsInvalidCertificateLinkVisible
        {
            get
            {
                // Mirrors the colour mapping: the help link appears for the three states shown in
                // red or the custom colour and is hidden for Unknown and Valid.
                switch (CertificateValidityState)
                {
                    case CertificateValidityState.Unknown:
                    case CertificateValidityState.Valid:
                        return false;
                    case CertificateValidityState.NotStarted:
                    case CertificateValidityState.Expired:
                    case CertificateValidityState.AlmostExpired:
                        return true;
                    default:
                        throw new NotImplementedException();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda se mají výchozí stavy transakcí při odesílání určovat podle typu kontryfy (true), nebo zda se bude odesílat vždy standardní režim (false)
        /// </summary>
        public bool EetIsSimplifiedSaleMode
        {
            get { return eetIsSimplifiedSaleMode; }
            set
            {
                // No equality check, so every assignment raises a notification, including the one
                // made while the form is initialised.
                eetIsSimplifiedSaleMode = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Příznak určující, zda je identifikátor pokladny validní.
        /// </summary>
        public bool IsCashRegisterIdValid
        {
            get { return isCashRegisterIdValid; }
            set
            {
                // Set from outside this class, presumably by the view's validation;
                // ExecuteSaveSettings reads it to reject the cash register id.
                isCashRegisterIdValid = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Příznak určující, zda je hodnota provozovny platná.
        /// </summary>
        public bool IsEetBusinessPremisesIdValid
        {
            get { return isEetBusinessPremisesIdValid; }
            set
            {
                // Also refreshes ColorOfBusPremisesIdEntry, which reads the backing field
                // directly.
                isEetBusinessPremisesIdValid = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ColorOfBusPremisesIdEntry));
            }
        }
        /// <summary>
        /// Příznak určující, zda jsou piny validní
        /// </summary>
        public bool IsPinValid { get; set; }
        /// <summary>
        /// Potvrzení pinu
        /// </summary>
        public String ConfirmPin
        {
            get { return confirmPin; }
            set
            {
                // Seeded from Settings.Pin by the Settings setter, so an unchanged PIN already
                // matches its confirmation when the page opens.
                if (confirmPin != value)
                {
                    confirmPin = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, že verifikace certifikátu proběhne při odesílání transakce
        /// </summary>
        public bool EetIsVerificationSendingMode
        {
            get { return eetIsVerificationSendingMode; }
            set
            {
                // Copied into Settings.EetIsVerificationSendingMode only on save and in
                // IsFormDirty, not on each change.
                eetIsVerificationSendingMode = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Příznak určující, zda je uložena původní hodnota pro EET
        /// </summary>
        private bool IsEetUsedOriginalValue { get; set; }
        /// <summary>
        /// Příznak určující, zda se EET používá.
        /// </summary>
        public bool IsEetUsed
        {
            // Every set reaches OnPropertyChanged, which may ask the user and switch the value
            // back when EET is being turned off.
            get { return isEetUsed; }
            set
            {
                // No equality check: even re-assigning the same value runs the handler and
                // refreshes the two "from" flags.
                isEetUsed = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsEetUsedFromVisible));
                RaisePropertyChanged(nameof(IsEetUsedFromEnabled));
            }
        }
        /// <summary>
        /// Příznak určující, zda je možné nastavit zaškrtávací pole "Používat EET od" (Od uživatele nelze přepnout při neelektronické evidenci)
        /// </summary>
        public bool IsEetUsedFromVisible => IsEetUsed || DeviceInfo.Platform == DevicePlatform.UWP;
        /// <summary>
        /// Příznak určující, zda je možné tovnout zaškrtávací pole "Používat EET od" (Od uživatele nelze přepnout při neelektronické evidenci, pokud nemá povolenou změnu citlivého nastavení)
        /// </summary>
        public bool IsEetUsedFromEnabled => IsEetUsed && Settings.ChangeEetSecured;
        /// <summary>
        /// Firma
        /// </summary>
        public Company Company { get; set; }
        /// <summary>
        /// Nastavení
        /// </summary>
        public Settings Settings
        {
            get { return settings; }
            set
            {
                // The field is assigned before the null check, so a null Settings is stored, and
                // ConfirmPin and IsIssuedUsed then fall back to null and false.
                settings = value;
                if (settings != null)
                {
                    // Removes every existing handler before attaching this view model's, so
                    // re-assigning the same Settings object in ResetForm leaves a single
                    // subscription.
                    settings.RemoveAllPropertyChangedHandlers();
                    // The handler is built from settingsPropertyChangedAction, which the
                    // constructor assigns before Settings is first set.
                    settings.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(settings, settingsPropertyChangedAction);
                }
                // The confirmation starts equal to the saved PIN, so the PIN-match check passes
                // until the user edits one of them.
                ConfirmPin = settings?.Pin;
                // The "Issued" switch is shown as on exactly when Settings.Issued has text; saving
                // with the switch off clears Issued.
                IsIssuedUsed = !string.IsNullOrEmpty(settings?.Issued);
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Jméno uživatele serveru
        /// </summary>
        public string ServerUserName
        {
            // Loaded from the stored server credentials in InitSettingsForm and written back only
            // when the sync type is MServer.
            get { return serverUserName; }
            set
            {
                serverUserName = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Heslo uživatele serveru
        /// </summary>
        public string ServerPassword
        {
            get { return serverPassword; }
            set
            {
                serverPassword = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Jméno uživatele Mpohoda.
        /// </summary>
        public string MphUserName
        {
            get { return mphUserName; }
            set
            {
                mphUserName = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Barva okraje pole s identifikátorem provozovny
        /// </summary>
        public Color ColorOfBusPremisesIdEntry => isEetBusinessPremisesIdValid ? Color.Black : Color.Red;
        /// <summary>
        /// Sazby daně
        /// </summary>
        public IEnumerable<ComboListItem> VatRatesList { get; set; }
        /// <summary>
        /// Název výchozího způsobu úhrady pro tisk vouchrů
        /// </summary>
        public string SaleVoucherDefaultPaymentMethodName
        {
            get
            {
                // Resolved once on first read; a missing payment method is cached as an empty
                // string, and since that is not null it is not looked up again.
                if (saleVoucherDefaultPaymentMethodName == null)
                {
                    saleVoucherDefaultPaymentMethodName = ContainerProvider.Resolve<PaymentMethodService>().GetSaleVoucherDefaultPaymentMethod()?.Name ?? string.Empty;
                }
                return saleVoucherDefaultPaymentMethodName;
            }
        }
        /// <summary>
        /// Název výchozího způsobu úhrady u ostatních agend
        /// </summary>
        public string OtherAgendasDefaultPaymentMethodName
        {
            get
            {
                // Same lazy caching as the sale voucher default: the first read stores the name or
                // an empty string, and later reads return that value.
                if (otherAgendasDefaultPaymentMethodName == null)
                {
                    otherAgendasDefaultPaymentMethodName = ContainerProvider.Resolve<PaymentMethodService>().GetOtherAgendasDefaultPaymentMethod()?.Name ?? string.Empty;
                }
                return otherAgendasDefaultPaymentMethodName;
            }
        }
        /// <summary>
        /// Příznak určující, zda je typ synchronizace package
        /// </summary>
        public bool IsPackageSyncType
        {
            get { return isPackageSyncType; }
            set
            {
                // Set by SetSyncType from Settings.SyncType; exactly one of the three sync-type
                // flags is true when SyncType matches one of the three values.
                if (isPackageSyncType != value)
                {
                    isPackageSyncType = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je typ synchronizace mServer
        /// </summary>
        public bool IsMServerSyncType
        {
            get { return isMServerSyncType; }
            set
            {
                if (isMServerSyncType != value)
                {
                    isMServerSyncType = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je typ synchronizace mPOHODA
        /// </summary>
        public bool IsMPohodaSyncType
        {
            get { return isMPohodaSyncType; }
            set
            {
                // MPohoda sync disables operation editing and hides the "Issued" field, so both
                // dependent flags are raised here.
                if (isMPohodaSyncType != value)
                {
                    // IsDocumentsSettingsEnabled also depends on this flag but is not raised here,
                    // so bindings to it only see the value read when they bind.
                    isMPohodaSyncType = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(IsOperationEditable));
                    RaisePropertyChanged(nameof(IsIssuedVisible));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je obrzovka zaneprázdněna
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Guarded against repeated values, so setting IsBusy true twice raises one
                // notification and the observed commands re-check CanExecute once.
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged();
                    // IsOperationEditable combines IsBusy with the MPohoda flag, so it must be
                    // refreshed from both setters.
                    RaisePropertyChanged(nameof(IsOperationEditable));
                }
            }
        }
        /// <summary>
        /// Text prubihu akce
        /// </summary>
        public string BusyMessage
        {
            get { return busyMessage; }
            set
            {
                if (busyMessage != value)
                {
                    // Shown by the busy overlay during reset; ExecuteResetApp sets it to the
                    // backup text, then the deletion text, and clears it in finally.
                    busyMessage = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je firma plátce
        /// </summary>
        public bool IsCompanyPayerType { get; set; }
        /// <summary>
        /// Příznak zda jsou povolené nastavení dokladů
        /// </summary>
        public bool IsDocumentsSettingsEnabled => !IsMPohodaSyncType;
        /// <summary>
        /// Text pod volbou typu synchronizace
        /// </summary>
        public string SyncText
        {
            get { return syncText; }
            private set
            {
                // Chosen once in InitSettingsForm from whether the active company is a test
                // company.
                syncText = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Aktivní server finanční správy
        /// </summary>
        public string FinancialAdministrationServer
        {
            get { return financialAdministrationServer; }
            set
            {
                if (financialAdministrationServer != value)
                {
                    financialAdministrationServer = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Identifikátor nevalidní hodnoty
        /// </summary>
        public SettingsInvalidValue SettingsInvalidValue
        {
            get { return settingsInvalidValue; }
            set
            {
                // Cleared at the start of each save or exit check and set to the collected flags
                // only after the error dialog closes.
                if (settingsInvalidValue != value)
                {
                    settingsInvalidValue = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Heslo k záloze
        /// </summary>
        public string BackupPassword
        {
            get { return backupPassword; }
            set
            {
                // Cleared after each save and whenever the change mode is toggled, so a typed
                // password does not survive into the next edit.
                if (backupPassword != value)
                {
                    backupPassword = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Potvrzení hesla k záloze
        /// </summary>
        public string ConfirmBackupPassword
        {
            get { return confirmBackupPassword; }
            set
            {
                if (confirmBackupPassword != value)
                {
                    confirmBackupPassword = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Staré heslo k záloze
        /// </summary>
        private string OldBackupPassword
        {
            get { return oldBackupPassword; }
            set
            {
                // Changing the stored password flips the form between first-time entry and change
                // mode, so all four dependent display values are raised.
                if (oldBackupPassword != value)
                {
                    oldBackupPassword = value;
                    RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                    RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
                    RaisePropertyChanged(nameof(BackupPasswordLabel));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je heslo k záloze validní
        /// </summary>
        public bool IsBackupPasswordValid
        {
            get { return isBackupPasswordValid; }
            set
            {
                // Set from outside this class; ExecuteSaveSettings rejects the backup password
                // when this is false and the password field is visible.
                if (isBackupPasswordValid != value)
                {
                    isBackupPasswordValid = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda bylo provedeno změna hesla k záloze
        /// </summary>
        private bool IsBackupPasswordChanged
        {
            get { return isBackupPasswordChanged; }
            set
            {
                // Toggled by ChangeBackupPasswordCommand and reset after save; together with
                // OldBackupPassword it picks which fields and buttons show.
                if (isBackupPasswordChanged != value)
                {
                    isBackupPasswordChanged = value;
                    RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                    RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je heslo k záloze aktivované
        /// </summary>
        public bool IsBackupPasswordActivated
        {
            get { return isBackupPasswordActivated; }
            set
            {
                // Turning this off from the UI starts the confirmation dialog in
                // OnPropertyChanged, unless InitSettingsForm has suppressed it.
                if (isBackupPasswordActivated != value)
                {
                    // Example: stored password "x", activated true and not changed gives hidden
                    // fields with the "Change" button; after toggling, the fields and the "Cancel"
                    // button show.
                    isBackupPasswordActivated = value;
                    RaisePropertyChanged();
                    RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                    RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je vypnuté varovné dialogové okno pri vypnutí zabezpečení zálohy
        /// </summary>
        private bool IsTurnOffBackupSecurityWarningDialogDisabled { get; set; }
        /// <summary>
        /// Příznak určující, zda je heslo zálhohy viditelné
        /// </summary>
        public bool IsBackupPasswordVisible => IsBackupPasswordActivated && (string.IsNullOrEmpty(OldBackupPassword) || IsBackupPasswordChanged);
        /// <summary>
        /// Příznak určující, zda mají být viditelné tlačítka pro změnu hesla k záloze
        /// </summary>
        private bool IsBackupPassButtonVisible => IsBackupPasswordActivated && !string.IsNullOrEmpty(OldBackupPassword);
        /// <summary>
        /// Příznak určující, zda je tlačítko "Změnit heslo" viditelné
        /// </summary>
        public bool IsChangeBackupPassButtonVisible => IsBackupPassButtonVisible && !IsBackupPasswordChanged;
        /// <summary>
        /// Příznak určující, zda je tlačítko "Zrušit" viditelné
        /// </summary>
        public bool IsCancelChangeBackupPassButtonVisible => IsBackupPassButtonVisible && IsBackupPasswordChanged;
        /// <summary>
        /// Label v závislosti na skutečnosti, zda je jde o změnu hesla nebo je zadávané nové heslo
        /// </summary>
        public string BackupPasswordLabel => !string.IsNullOrEmpty(OldBackupPassword) ? Strings.NewPassword : Strings.Password;
        /// <summary>
        /// Heslo k packages pro UWP
        /// </summary>
        public string PackagePassword
        {
            get { return packagePassword; }
            set
            {
                // Like BackupPassword, reset to null after save and when the change mode is
                // toggled or package security is turned off.
                if (packagePassword != value)
                {
                    packagePassword = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Potvrzení hesla k packages pro UWP
        /// </summary>
        public string ConfirmPackagePassword
        {
            get { return confirmPackagePassword; }
            set
            {
                if (confirmPackagePassword != value)
                {
                    confirmPackagePassword = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Staré heslo k packages pro UWP
        /// </summary>
        private string OldPackagePassword
        {
            get { return oldPackagePassword; }
            set
            {
                // Raises the three package visibility values and the label, since each reads this
                // stored password.
                if (oldPackagePassword != value)
                {
                    oldPackagePassword = value;
                    RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                    RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));
                    RaisePropertyChanged(nameof(PackagePasswordLabel));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je heslo k packages pro UWP validní
        /// </summary>
        public bool IsPackagePasswordValid
        {
            get { return isPackagePasswordValid; }
            set
            {
                // Set from outside this class and read on save only while the package password
                // fields are visible.
                if (isPackagePasswordValid != value)
                {
                    isPackagePasswordValid = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda bylo provedeno změna hesla k packages pro UWP
        /// </summary>
        private bool IsPackagePasswordChanged
        {
            get { return isPackagePasswordChanged; }
            set
            {
                // Toggled by ChangePackagePasswordCommand; unlike the backup flow, the "secured"
                // switch here lives on Settings.IsPackageSecured rather than on this class.
                if (isPackagePasswordChanged != value)
                {
                    isPackagePasswordChanged = value;
                    RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                    RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je heslo k packages pro UWP viditelné
        /// </summary>
        public bool IsPackagePasswordVisible => Settings.IsPackageSecured && (string.IsNullOrEmpty(OldPackagePassword) || IsPackagePasswordChanged);
        /// <summary>
        /// Příznak určující, zda mají být viditelné tlačítka pro změnu hesla
        /// </summary>
        private bool IsPackagePassButtonVisible => Settings.IsPackageSecured && !string.IsNullOrEmpty(OldPackagePassword);
        /// <summary>
        /// Příznak určující, zda je tlačítko "Změnit heslo" viditelné
        /// </summary>
        public bool IsChangePackagePassButtonVisible => IsPackagePassButtonVisible && !IsPackagePasswordChanged;
        /// <summary>
        /// Příznak určující, zda je tlačítko "Zrušit" heslo viditelné
        /// </summary>
        public bool IsCancelChangePackagePassButtonVisible => IsPackagePassButtonVisible && IsPackagePasswordChanged;
        /// <summary>
        /// Label v závislosti na skutečnosti, zda je jde o změnu hesla nebo je zadávané nové heslo
        /// </summary>
        public string PackagePasswordLabel => !string.IsNullOrEmpty(OldPackagePassword) ? Strings.NewPassword : Strings.Password;
        /// <summary>
        /// Příznak určující, zda je potřeba před opuštěním nastavení vložit PIN
        /// </summary>
        public bool IsPinNeededBeforeExiting { get; set; }
        /// <summary>
        /// Příznak určující, zda je počet uchovávaných záloh nevyplněný
        /// </summary>
        public bool IsBackupsToKeepEmpty { get; set; }
        /// <summary>
        /// Příznak viditelnosti nastavení adresáře zálohy
        /// </summary>
        public bool IsBackupDirectoryVisible => Device.RuntimePlatform == "Android" && DependencyService.Get<BackupServiceBase>().IsBackupDirEditable() && Settings.CreateBackupSecured;
        /// <summary>
        /// Příznak viditelnosti nastavení adresáře zálohy, které má posuvný TextBlock
        /// </summary>
        public bool IsScrollableBackupDirectoryVisible => Device.RuntimePlatform.In("Android", "UWP") && (!DependencyService.Get<BackupServiceBase>().IsBackupDirEditable() || !Settings.CreateBackupSecured);
        /// <summary>
        /// Ikonu nastavení adresáře zálohy
        /// </summary>
        public string BackupDirectoryIcon
        {
            // Only the directory picker capability and CreateBackupSecured decide the icon; the
            // Android check used by the visibility flags is not applied here.
            get { return DependencyService.Get<BackupServiceBase>().IsDirectorySelectionEnabled() && Settings.CreateBackupSecured ? ImageConstants.SelectFolder : ImageConstants.SelectFolderDisabled; }
        }
        /// <summary>
        /// Ikona pro nastavení certifikátu
        /// </summary>
        public string ChooseCertificateImageSource => Settings.ChangeEetSecured ? ImageConstants.EetChooseCertificate : ImageConstants.EetChooseCertificateDisabled;
        /// <summary>
        /// Styl fontu nastavení certifikátu
        /// </summary>
        public Style CertificateLabelStyle => Settings.ChangeEetSecured ? UIConstants.Styles.SettingsValueLabelStyle : UIConstants.Styles.DisabledSettingsValueLabelStyle;
        /// <summary>
        /// Příznak viditelnosti nastavení smazání odeslaných dokladů
        /// </summary>
        public bool IsDeleteDocumentsSettingVisible => Settings.SyncType.In(Constants.SyncTypeEnum.MServer, Constants.SyncTypeEnum.Package);
        /// <summary>
        /// Příznak určující, zda je platný DeleteDocumentsDayLimit
        /// </summary>
        public bool IsDeleteDocumentsDayLimitValid { get; set; }
        /// <summary>
        /// Package Directory
        /// </summary>
        public string PackageDirectory
        {
            get { return packageDirectory; }
            set
            {
                // Written by LoadPackageDirectory, which runs only on UWP, so on other platforms
                // it stays null.
                if (packageDirectory != value)
                {
                    packageDirectory = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Seznam operací
        /// </summary>
        public List<Operation> Operations
        {
            get { return operations; }
            set
            {
                // A null list becomes an empty list, so the placeholder is always present and
                // Operations.Count is at least one.
                operations = value ?? new List<Operation>();
                // The placeholder with PhId -1 stands for "no operation"; saving maps -1 back to a
                // null Company.Operation.
                operations.Insert(0, new Operation { PhId = -1, Code = Strings.NotSelected });
                // IsOperationVisible needs Count > 1, meaning at least one real operation besides
                // the placeholder.
                RaisePropertyChanged(nameof(IsOperationVisible));
            }
        }
        /// <summary>
        /// Vybraná operace v comboboxu
        /// </summary>
        public int? SelectedOperationPhId
        {
            get { return selectedOperationPhId; }
            set
            {
                // Bound to the combo box; compared with Company.Operation (null read as -1) on
                // save and in IsFormDirty.
                if (selectedOperationPhId != value)
                {
                    selectedOperationPhId = value;
                    RaisePropertyChanged();
                }
            }
        }
        /// <summary>
        /// Příznak určující, zda je přepnutí "Používá se operace vázaná k uživateli" ReadOnly, pokud se čeká na nějakou asynchronní akci. Brání změnu hodnoty v tuto chvíli
        /// </summary>
        public bool IsOperationEditable => !IsBusy && !IsMPohodaSyncType;
        /// <summary>
        /// Příznak určující, zda má být operace viditelná
        /// </summary>
        public bool IsOperationVisible => Operations != null && Operations.Count > 1 && Settings.IsOperationUsed;
        /// <summary>
        /// Příznak určující, zda je vidět pole "Vystavil"
        /// </summary>
        public bool IsIssuedVisible => !IsMPohodaSyncType;
        /// <summary>
        /// Příznak určující, zda se příznak vystavil používá
        /// </summary>
        public bool IsIssuedUsed
        {
            get { return isIssuedUsed; }
            set
            {
                // Returns early on an equal value, so no notification is raised when the Settings
                // setter re-derives the same state.
                if (isIssuedUsed == value)
                {
                    return;
                }
                isIssuedUsed = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region Konstruktory
        /// <summary>
        /// Konstruktor
        /// </summary>
        public SettingsPageViewModel(INavigationService navigationService, bool resolveEetCertificateValidity)
        {
            // Must be assigned before Settings is set a few steps later, because the Settings
            // setter builds its weak handler from this delegate.
            settingsPropertyChangedAction = OnSettingsPropertyChanged;

            #region Resolvení nahrazující konstruktorovou injekci
            // Repositories are taken from the container here, before InitSettingsForm and the
            // commands use them.
            CompanyRepository = ContainerProvider.Resolve<CompanyRepository>();
            SettingsRepository = ContainerProvider.Resolve<SettingsRepository>();
            SaleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();
            DelayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>();
            #endregion

            // ApplicationService supplies credentials and the backup and package passwords, and
            // InitSettingsForm reads them right away.
            NavigationService = navigationService;
            ApplicationService = DependencyService.Get<IApplicationService>();

            // Company and Settings must be set before InitSettingsForm, which reads both of them
            // to fill the form.
            Company = CompanyCacheProvider.ActiveCompany;
            Settings = CompanyCacheProvider.Settings;
            // The flag is passed on to the certificate validity check; ResetForm passes false so a
            // reset does not resolve the validity result again.
            InitSettingsForm(resolveEetCertificateValidity);
            // Not awaited; on UWP the package directory fills in later through the
            // PackageDirectory notification.
            _ = LoadPackageDirectory();

            //nastavení příkazů
            SaveSettingsCommand = new DelegateCommand(ExecuteSaveSettings, CanExecuteSaveSettings)
                    .ObservesProperty(() => IsBusy);
            // Besides IsBusy this depends on Settings.ChangeEetSecured, which
            // OnSettingsPropertyChanged handles by calling RaiseCanExecuteChanged.
            ChooseCertificateCommand = new DelegateCommand(ExecuteChooseCertificate, CanExecuteChooseCertificate)
                .ObservesProperty(() => IsBusy);
            ResetAppCommand = new DelegateCommand(ExecuteResetApp, CanExecuteResetAppCommand)
                .ObservesProperty(() => IsBusy);
        }
        #endregion

        #region Příkazy [Commands]
        #region SaveSettingsCommand
        /// <summary>
        /// Assigned once in the constructor; the IsBusy observation disables it while the reset or
        /// directory selection runs.
        /// </summary>
        public DelegateCommand SaveSettingsCommand { get; set; }

        private bool CanExecuteSaveSettings()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Normalises the delete-limit and backups-to-keep values, runs every validation, and saves
        /// only when no message was collected. The save writes the EET shadow fields into Settings,
        /// updates the repository, then stores server credentials, the backup and package
        /// passwords, and the company operation.
        /// </summary>
        private async void ExecuteSaveSettings()
        {
            // Dismissing the keyboard first lets a focused entry finish its edit before the values
            // are read.
            ApplicationService.DismissKeyboard();
            // When deletion of synchronised documents is off or the day limit is invalid, the
            // limit goes back to the default; if it already equals the default, only the change
            // event is raised so the entry refreshes.
            if (!Settings.DeleteSynchronizedDocuments || !IsDeleteDocumentsDayLimitValid)
            {
                if (Settings.DeleteDocumentsDayLimit != SettingsHelper.DefaultDeleteDocumentsDayLimit)
                    Settings.DeleteDocumentsDayLimit = SettingsHelper.DefaultDeleteDocumentsDayLimit;
                else
                    Settings.RaiseDeleteDocumentsDayLimitChanged();
            }
            // Raises the change so the backups-to-keep entry re-validates and updates
            // IsBackupsToKeepEmpty before the range check below.
            Settings.RaiseBackupsToKeepChanged();

            var message = new StringBuilder();
            // Flags start at None and are also cleared on the bound property, so highlights from
            // an earlier failed save disappear.
            var invalidValue = SettingsInvalidValue.None;
            SettingsInvalidValue = invalidValue;

            // The premises id, cash register id and timeout are required only when a certificate
            // is chosen; the cash register character check below applies either way.
            if (EetCertificateInfo.IsChosen)
            {
                if (Settings.EetBusinessPremisesId == null)
                {
                    message = message.ExtendText(Strings.EetBusinessPremisesIdMustBeFilled);
                    invalidValue |= SettingsInvalidValue.EetBusinessPremisesId;
                }
                if (String.IsNullOrEmpty(Settings.EetCashRegisterId))
                {
                    message = message.ExtendText(Strings.EetCashRegisterIdMustBeFilled);
                    invalidValue |= SettingsInvalidValue.EetCashRegisterId;
                }
                if (Settings.EetBusinessPremisesId != null)
                {
                    // A premises id of 0 gets the "must be a number" message, so 0 is rejected as
                    // well as a missing id.
                    if (Settings.EetBusinessPremisesId == 0)
                    {
                        message = message.ExtendText(Strings.EetBusinessPremisesIdMustBeNumber);
                        invalidValue |= SettingsInvalidValue.EetBusinessPremisesId;
                    }
                }
                if (Settings.EetTimeout == null)
                {
                    message = message.ExtendText(Strings.EetTimeoutMustBeFilled);
                    invalidValue |= SettingsInvalidValue.EetTimeout;
                }
            }
            // Independent of the certificate: an invalid cash register id blocks saving even with
            // no certificate chosen.
            if (!IsCashRegisterIdValid)
            {
                message = message.ExtendText(Strings.EetCashRegisterIdContainsInvalidChar);
                invalidValue |= SettingsInvalidValue.EetCashRegisterId;
            }

            // The match check runs when either the PIN or its confirmation is non-null; with both
            // null there is nothing to compare.
            if (Settings.Pin != null || ConfirmPin != null)
            {
                if (!IsPinValid)
                {
                    message = message.ExtendText(Strings.PinDoesNotMatch);
                    invalidValue |= SettingsInvalidValue.PinMatch;
                }
            }

            // Example: IsCheckPinAtStartup on and Pin "" adds PinNullOrEmpty, because a startup
            // PIN check needs a PIN.
            if (string.IsNullOrEmpty(Settings.Pin) && Settings.IsCheckPinAtStartup)
            {
                message = message.ExtendText(Strings.PinMustBeFilled);
                invalidValue |= SettingsInvalidValue.PinNullOrEmpty;
            }

            // A port of 0 gets its own message; the URI check that follows can add a second
            // message and flag for the address.
            if (IsMServerSyncType && Settings.ServerPort == 0)
            {
                message = message.ExtendText(Strings.EnterServerPort);
                invalidValue |= SettingsInvalidValue.ServerPort;
            }

            // The URI built by GetMServerUri with the same address and port is placed in the
            // message so the user sees what was checked.
            if (IsMServerSyncType && !Xml.SynchronizationHelper.CheckMServerUri(Settings.ServerAddress, Settings.ServerPort))
            {
                var mserverUri = Xml.SynchronizationHelper.GetMServerUri(Settings.ServerAddress, Settings.ServerPort, false);
                message = message.ExtendText(string.Format(Strings.NotValidUriForMServer, mserverUri));
                invalidValue |= SettingsInvalidValue.ServerAddress;
            }
            if (string.IsNullOrWhiteSpace(Settings.SaleVoucherItemText))
            {
                message = message.ExtendText(Strings.SaleVoucherItemTextMustBeFilled);
                invalidValue |= SettingsInvalidValue.SaleVoucherItemText;
            }

            // The backup password is checked only while its fields are visible, that is when
            // activated and either no password is stored yet or change mode is on.
            if (IsBackupPasswordVisible)
            {
                if (string.IsNullOrEmpty(BackupPassword))
                {
                    message = message.ExtendText(Strings.PassIsNullOrEmpty);
                    invalidValue |= SettingsInvalidValue.BackupPass;
                }
                else
                {
                    if (!IsBackupPasswordValid)
                    {
                        message = message.ExtendText(Strings.PassDoesNotMatch);
                        invalidValue |= SettingsInvalidValue.BackupPassMatch;
                    }
                }
            }

            // Not checked for MPohoda sync. Example: with DeleteBackups on, a value of 0, an empty
            // entry, or any value above SettingsHelper.DefaultNumberOfBackupsToKeep is rejected.
            if (Settings.SyncType != Constants.SyncTypeEnum.MPohoda && Settings.DeleteBackups)
            {
                if (IsBackupsToKeepEmpty || Settings.BackupsToKeep < 1 || Settings.BackupsToKeep > SettingsHelper.DefaultNumberOfBackupsToKeep)
                {
                    message = message.ExtendText(Strings.MaxNumberOfBackupsInvalidRange);
                    invalidValue |= SettingsInvalidValue.BackupToKeep;
                }
            }

            // Same two-step rule as the backup password: empty gives PackagePass, otherwise a
            // confirmation mismatch gives PackagePassMatch.
            if (IsPackagePasswordVisible)
            {
                if (string.IsNullOrEmpty(PackagePassword))
                {
                    message = message.ExtendText(Strings.PassIsNullOrEmpty);
                    invalidValue |= SettingsInvalidValue.PackagePass;
                }
                else
                {
                    if (!IsPackagePasswordValid)
                    {
                        message = message.ExtendText(Strings.PassDoesNotMatch);
                        invalidValue |= SettingsInvalidValue.PackagePassMatch;
                    }
                }
            }

            // Any collected message stops the save before anything is written; the flags are
            // applied after the dialog closes so the invalid fields are highlighted.
            if (message.Length > 0)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.ChangesCanNotBeSaved, message.ToString(), Strings.Ok);
                SettingsInvalidValue = invalidValue;
                return;
            }

            #region Uložení nastavení EET
            // The alias is stored only for a chosen certificate, so with none chosen a null alias
            // is saved.
            Settings.EetCertificateAlias = EetCertificateInfo.IsChosen ? EetCertificateInfo.CertificateAlias : null;
            // The boolean switch maps to the two EetSaleMode values stored as integers.
            Settings.EetSaleMode = EetIsSimplifiedSaleMode ? (int)EetSaleMode.Simplified : (int)EetSaleMode.Standard;
            Settings.EetIsVerificationSendingMode = EetIsVerificationSendingMode;
            Settings.IsEetUsed = IsEetUsed;
            #endregion

            // An empty backup directory is filled with the platform default before saving, so the
            // saved settings always hold a directory.
            if (String.IsNullOrEmpty(Settings.BackupDirectory))
            {
                Settings.BackupDirectory = DependencyService.Get<BackupServiceBase>().GetDefaultBackupDir();
            }

            // With the "Issued" switch off, any typed text is dropped and Issued is saved as null.
            if (!IsIssuedUsed)
            {
                Settings.Issued = null;
            }

            // Writes the settings before the credential and password steps; a failure in those
            // later steps leaves the settings already saved.
            SettingsRepository.Update(Settings);

            #region Nastaví uloženou vlastnost DocumentEetStatus na null, pokud neodpovídá aktuálnímu stavu EET
            // A cached DocumentEetStatus is cleared when it no longer matches the status estimated
            // from RalsaLioEetClient.IsEetUsed for the current time, so the next document takes a
            // fresh value.
            int? documentEetStatus = ApplicationProperty.GetPropertyValue<int>("DocumentEetStatus");
            int estimatedEetStatus = RalsaLioEetClient.IsEetUsed(DateTimeOffset.Now) ? 1 : 7;
            if (documentEetStatus != null)
            {
                if ((int)documentEetStatus != estimatedEetStatus)
                {
                    ApplicationProperty.SavePropertyValue("DocumentEetStatus", null, true);
                }
            }
            #endregion

            #region Uložení server credentials
            // Only MServer credentials are saved here, even though InitSettingsForm also loads
            // credentials for MPohoda sync.
            if (Settings.SyncType == Constants.SyncTypeEnum.MServer)
            {
                var credentials = new ServerCredentials { CompanyId = Company.Id, MServerUserName = ServerUserName, MServerPassword = ServerPassword };
                await ApplicationService.SaveServerCredentialsAsync(credentials);
            }
            #endregion
            #region Uložení BackupPassword
            // Stored value: null when backup security is off, the newly typed password while the
            // fields are visible, otherwise the stored password kept unchanged.
            string backupPass = null;
            if (IsBackupPasswordActivated)
            {
                backupPass = IsBackupPasswordVisible ? BackupPassword : OldBackupPassword;
            }

            await ApplicationService.SaveBackupPasswordAsync(Company.Id, backupPass);
            // Updating OldBackupPassword switches the form into change mode and refreshes the
            // label and buttons; the typed fields are then cleared.
            OldBackupPassword = backupPass;
            BackupPassword = ConfirmBackupPassword = null;
            IsBackupPasswordChanged = false;
            #endregion
            #region Uloží packages password
            // Same three-way choice as the backup password, with Settings.IsPackageSecured as the
            // on/off switch.
            string packagesPass = null;
            if (Settings.IsPackageSecured)
            {
                packagesPass = IsPackagePasswordVisible ? PackagePassword : OldPackagePassword;
            }

            await ApplicationService.SavePackagePasswordAsync(Company.Id, packagesPass);
            OldPackagePassword = packagesPass;
            PackagePassword = ConfirmPackagePassword = null;
            IsPackagePasswordChanged = false;
            #endregion

            #region Nastaví / Resetuje operaci u firmy
            // A null Company.Operation is read as -1 so it matches the placeholder; the company is
            // written only when the selection really changed.
            if ((Company.Operation ?? -1) != SelectedOperationPhId)
            {
                // The placeholder -1 is stored as null, any real PhId as itself.
                Company.Operation = SelectedOperationPhId == -1 ? null : SelectedOperationPhId;
                CompanyRepository.InsertOrUpdate(Company);
                // Published after the company is updated so that listeners reading the active
                // company see the new operation.
                EventSystem.Publish<ActiveCompanyChangedEvent>();
            }
            #endregion

            #region Info o uložení
            // Shown only after every step completed; a failure earlier leaves the method before
            // this notification.
            DependencyService.Get<IDialogService>().ShowNotification(Strings.SettingsWasSaved);
            #endregion

            // A successful save satisfies the PIN requirement, so IsFormDirty and
            // IsExitAllowedCheck stop blocking on the PIN.
            IsPinNeededBeforeExiting = false;
        }
        #endregion

        #region ChooseCertificateCommand
        public DelegateCommand ChooseCertificateCommand { get; set; }

        private bool CanExecuteChooseCertificate()
        {
            // Certificate choice also needs ChangeEetSecured; the matching icon and label style
            // use the same flag.
            return !IsBusy && Settings.ChangeEetSecured;
        }

        /// <summary>
        /// Opens the platform certificate chooser, loads the info for the returned alias, and
        /// checks validity with the result resolved. Any exception is logged and shown as
        /// "selection not supported" instead of being rethrown.
        /// </summary>
        private async void ExecuteChooseCertificate()
        {
            try
            {
                var certChooser = DependencyService.Get<IEetCertificateChooser>();
                var activeCompany = CompanyCacheProvider.ActiveCompany;
                var config = RalsaLioEetClient.ActiveCompanyEetConfiguration;
                // The chooser starts with the current alias, or with the company tax
                // identification number when no certificate is chosen yet.
                config.CertificateAlias = EetCertificateInfo.IsChosen ? EetCertificateInfo.CertificateAlias : activeCompany.TaxIdentificationNumber;

                // The chooser runs inside ExecuteWithAssociatedControlId, keyed by the name of the
                // choose-certificate button resource.
                var alias = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => 
                {
                    return certChooser.ChooseCertificate(config);
                }, nameof(Resources.Strings.ChooseCertificateButton));
                // Loading comes before the validity check, because CheckCertificateValidity reads
                // EetCertificateInfo set by LoadCertificateInfo.
                await LoadCertificateInfo(alias);
                await CheckCertificateValidity(true);
            }
            catch (Exception ex)
            {
                // Logged first so the underlying error is kept, while the user sees only the
                // generic message.
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.DeviceDoesNotSupportCertificateSelection, Strings.Ok);
            }
        }
        #endregion

        #region ResetAppCommmand
        public DelegateCommand ResetAppCommand { get; set; }

        private bool CanExecuteResetAppCommand()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Deletes all company data after two confirmations and an optional backup, then logs the
        /// admin out and returns to the initial page. IsBusy covers the whole run and is reset in
        /// finally, including when a dialog is cancelled and the method returns early.
        /// </summary>
        private async void ExecuteResetApp()
        {
            // Set before the counting queries, so the observed commands are disabled at once.
            IsBusy = true;

            // For MServer, Synchronized alone still counts as not exported, because only confirmed
            // or warned documents are excluded; other sync types also accept Synchronized.
            // Example: statuses Synchronized, SynchronizedAndConfirmed and one other give 2 under
            // MServer and 1 otherwise.
            int notExportedDocumentsCount = IsMServerSyncType ? SaleVoucherRepository.GetQuery()
                                                                 .Count(i => i.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                                                                           && i.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning)
                                                              : SaleVoucherRepository.GetQuery()
                                                                .Count(i => i.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                                                                          && i.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning
                                                                          && i.PhSyncStatus != SyncStatusEnum.Synchronized);
            // Every delayed document is counted, whatever its state.
            int delayedDocumentsCount = DelayedDocumentRepository.GetQuery().Count();

            try
            {
                // The first confirmation applies every time; the second one only when documents
                // would be lost.
                if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.CanResetApp, Strings.Yes, Strings.No))
                    return;

                // Example: 3 unsynchronised and 2 delayed give "- 3 nesynchronizováno", a line
                // break, then "- 2 odloženo"; with only delayed documents there is no leading line
                // break.
                if (notExportedDocumentsCount + delayedDocumentsCount > 0)
                {
                    string documentsMessage = string.Empty;
                    if (notExportedDocumentsCount > 0)
                    {
                        documentsMessage += $"- {notExportedDocumentsCount.ToString()} nesynchronizováno";
                    }
                    if (!string.IsNullOrEmpty(documentsMessage))
                    {
                        documentsMessage += Environment.NewLine;
                    }
                    if (delayedDocumentsCount > 0)
                    {
                        documentsMessage += $"- {delayedDocumentsCount.ToString()} odloženo";
                    }
                    if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, string.Format(Strings.CanContinueResetApp, documentsMessage), Strings.Yes, Strings.No))
                        return;
                }


                var backupService = DependencyService.Get<BackupServiceBase>();
                string backupMessage = null;
                BackupResultPath backupResultPath = null;
                // Read from the cached settings here, before the tables are truncated below.
                var shareBackup = CompanyCacheProvider.Settings.CreateBackupSecured;

                try
                {
                    var isMPohoda = CompanyCacheProvider.Settings?.SyncType == Constants.SyncTypeEnum.MPohoda;
                    // No backup is made for test companies or MPohoda sync; backupResultPath then
                    // stays null and sharing is skipped.
                    if (!Company.IsTestCompany && !isMPohoda)
                    {
                        BusyMessage = Strings.DatabaseBackuping;
                        // The backup runs inside the storage-permission wrapper, since it writes a
                        // file outside the database.
                        backupResultPath = await PermissionContainer.DoInStoragePermissionContainer(async () => await backupService.CreateBackup());
                        // Only the file name is shown, taken from the full backup path.
                        backupMessage = string.Format(Strings.BackupBeforeDeletaDataSuccessfullyCreated, System.IO.Path.GetFileName(backupResultPath.BackupPath));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionService.LogException(ex);
                    // Sets the "not created" message before asking; choosing Cancel returns, and
                    // finally still clears the busy state.
                    backupMessage = Strings.BackupBeforeDeleteDataNotCreated;
                    if (!await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.ContinueBackupBeforeDeleteDataFailed, Strings.Ok, Strings.Cancel))
                        return;
                }

                BusyMessage = Strings.DataDeleting;
                // Runs the deletion off the UI thread. The company id is read first because
                // truncating the tables and publishing the change can alter the active company.
                await Task.Run(async () =>
                {
                    var companyGuid = CompanyCacheProvider.ActiveCompany.Id;
                    CompanyRepository.TruncateTables();
                    // Vacuum runs only when a connection is returned, so a null connection skips
                    // it without error.
                    DatabaseConnection.GetConnection()?.Vacuum();
                    EventSystem.Publish<ActiveCompanyChangedEvent>();
                    await ApplicationService.DeleteAccountAsync(companyGuid);
                    await ApplicationProperty.ClearAllApplicationPropertiesAsync();
                    // Logging out touches UI state, so it is posted to the main thread instead of
                    // running in the background task.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserProvider.LogOutAdmin();
                    });
                });

                // The backup outcome, either the success text with the file name or the failure
                // text, is appended after a blank line.
                var message = Strings.ResetAppSuccess;
                if (!string.IsNullOrEmpty(backupMessage))
                {
                    message += Environment.NewLine + Environment.NewLine + backupMessage;
                }
                // With a backup path and sharing enabled, a two-button dialog is shown; a false
                // result is taken as the Share choice and starts the platform share.
                if (!string.IsNullOrEmpty(backupResultPath?.BackupPath) & shareBackup)
                {
                    if (!await DependencyService.Get<IDialogService>().ShowReversedDialog(Strings.Notification, message, Strings.Ok, Strings.Share))
                    {
                        await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => 
                        {
                            return backupService.ShareBackup(backupResultPath);
                        }, nameof(Resources.Strings.DeleteDataButton));
                    }
                }
                else
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, message, Strings.Ok);
                }


                // Navigation is rebuilt from the root page only when the main page is a RootPage.
                if (Application.Current.MainPage is RootPage mainRootPage)
                {
                    await mainRootPage.SetInitialPage(true);
                }
            }
            catch (Exception ex)
            {
                // Covers the deletion and dialog steps; a failure here is logged and reported
                // without retrying.
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.ResetAppError, Strings.Ok);
            }
            finally
            {
                // Both busy values are reset on every exit path, so the commands re-enable even
                // after an early return.
                IsBusy = false;
                BusyMessage = null;
            }
        }
        #endregion

        #region SelectBackupDirectoryCommand
        public DelegateCommand SelectBackupDirectoryCommand
        {
            get
            {
                // Also observes Settings.CreateBackupSecured, because
                // CanExecuteSelectBackupDirectory depends on it.
                return selectBackupDirectoryCommand ?? (selectBackupDirectoryCommand = new DelegateCommand(ExecuteSelectBackupDirectory, CanExecuteSelectBackupDirectory)
                    .ObservesProperty(() => IsBusy)
                    .ObservesProperty(() => Settings.CreateBackupSecured));
            }
        }

        /// <summary>
        /// Stores both the returned URI and path; a cancelled picker returns an empty URI and
        /// leaves the settings unchanged.
        /// </summary>
        private async void ExecuteSelectBackupDirectory()
        {
            try
            {
                var (uri, path) = await DependencyService.Get<IFileService>().SelectDirectory(Constants.DirectoryToken.BackupDirToken);
                if (String.IsNullOrEmpty(uri))
                    return;
                Settings.BackupUri = uri;
                Settings.BackupDirectory = path;
            }
            catch (NotImplementedException)
            {
                // Platforms whose file service throws NotImplementedException get an explanation
                // instead of an error.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.SelectBackupLocationNotSupported, Strings.Ok);
                return;
            }
        }

        private bool CanExecuteSelectBackupDirectory()
        {
            return !IsBusy && Settings.CreateBackupSecured;
        }
        #endregion

        #region SelectPackageDirectoryCommand
        public DelegateCommand SelectPackageDirectoryCommand
        {
            get
            {
                return selectPackageDirectoryCommand ?? (selectPackageDirectoryCommand = new DelegateCommand(ExecuteSelectPackageDirectory, CanExecuteSelectPackageDirectory)
                    .ObservesProperty(() => IsBusy));
            }
        }

        /// <summary>
        /// The busy flag disables the command during selection and is reset in finally even if
        /// selection throws.
        /// </summary>
        private async void ExecuteSelectPackageDirectory()
        {
            IsBusy = true;

            try
            {
                // The selection result is not used; the directory is read back through the package
                // service instead.
                await DependencyService.Get<IFileService>().SelectDirectory(Constants.DirectoryToken.PackageDirToken);
                await LoadPackageDirectory();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSelectPackageDirectory()
        {
            return !IsBusy;
        }
        #endregion

        #region ChangeBackupPasswordCommand
        public DelegateCommand ChangeBackupPasswordCommand
        {
            get
            {
                return changeBackupPasswordCommand ?? (changeBackupPasswordCommand = new DelegateCommand(ExecuteChangeBackupPassword, CanExecuteChangeBackupPasswordCommand)
                    .ObservesProperty(() => IsBusy));
            }
        }

        private void ExecuteChangeBackupPassword()
        {
            // The typed fields are cleared on both entering and cancelling change mode, so a
            // half-typed password is never kept.
            BackupPassword = ConfirmBackupPassword = null;
            // Toggles, so the same command serves the "Change" and "Cancel" buttons.
            IsBackupPasswordChanged = !IsBackupPasswordChanged;
        }

        private bool CanExecuteChangeBackupPasswordCommand()
        {
            // Requires CreateBackupSecured; OnSettingsPropertyChanged re-raises CanExecuteChanged
            // when it changes.
            return !IsBusy && Settings.CreateBackupSecured;
        }
        #endregion

        #region ChangePackagePasswordCommand
        public DelegateCommand ChangePackagePasswordCommand
        {
            get
            {
                return changePackagePasswordCommand ?? (changePackagePasswordCommand = new DelegateCommand(ExecuteChangePackagePassword, CanExecuteChangePackagePasswordCommand)
                    .ObservesProperty(() => IsBusy));
            }
        }

        private void ExecuteChangePackagePassword()
        {
            // Same toggle as for the backup password, applied to the package password fields.
            PackagePassword = ConfirmPackagePassword = null;
            IsPackagePasswordChanged = !IsPackagePasswordChanged;
        }

        private bool CanExecuteChangePackagePasswordCommand()
        {
            return !IsBusy;
        }
        #endregion

        #region InvalidCertificateLinkCommand
        public DelegateCommand InvalidCertificateLinkCommand
        {
            get
            {
                return invalidCertificateLinkCommand ?? (invalidCertificateLinkCommand = new DelegateCommand(ExecuteInvalidCertificateLinkCommand, CanExecuteInvalidCertificateLinkCommand)
                    .ObservesProperty(() => IsBusy));
            }
        }

        private bool CanExecuteInvalidCertificateLinkCommand()
        {
            return !IsBusy;
        }

        private async void ExecuteInvalidCertificateLinkCommand()
        {
            // The help link is built by WebLink.Get from the localised link resource and a fixed
            // query value, then opened in the browser.
            var helpLink = WebLink.Get(Strings.InvalidEetCertificateLink, "id=3169");
            await ContainerProvider.Resolve<IBrowserService>().TryOpenBrowser(helpLink);
        }
        #endregion
        #endregion

        #region Procedury
        /// <summary>
        /// Inicializuje formulář z nastavení.
        /// </summary>
        private void InitSettingsForm(bool resolveEetCertificateValidity)
        {
            // Called from the constructor and from ResetForm, so every value it sets must be
            // re-derivable from Settings, Company and the stored passwords.
            VatRatesList = Lists.VatRates();
            PayerTypeList = Lists.PayerTypes();
            var operationRepository = ContainerProvider.Resolve<OperationRepository>();
            // Only undeleted operations, sorted by code ignoring case in the current culture; the
            // setter then adds the placeholder at the front.
            Operations = operationRepository.GetQuery(DeletedRecord.Without).OrderBy(i => i.Code, StringComparer.CurrentCultureIgnoreCase).ToList();
            // Must follow the Operations assignment, because the selection is checked against that
            // list.
            SetSelectedOperationId();
            UnitPriceTypeList = Lists.UnitPriceTypes();
            // Not awaited: the certificate loads in the background and the validity check is then
            // posted to the main thread, since it sets bindable state and may show dialogs.
            LoadCertificateInfo(Settings.EetCertificateAlias).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(async () => 
                {
                    await CheckCertificateValidity(resolveEetCertificateValidity);
                });
            });
            // Any stored sale mode other than Simplified, including null, turns the switch off.
            EetIsSimplifiedSaleMode = Settings.EetSaleMode == (int)EetSaleMode.Simplified;
            // A null stored value is read as false.
            EetIsVerificationSendingMode = Settings.EetIsVerificationSendingMode ?? default;
            IsEetUsed = Settings.IsEetUsed;
            // Display only: the name comes from the active company's EET configuration and is not
            // saved back.
            FinancialAdministrationServer = RalsaLioEetClient.ActiveCompanyEetConfiguration.EnvironmentName;

            IsCompanyPayerType = Company.PayerType == PayerType.VatPayer;

            SetSyncType();

            // Credentials are loaded for both MServer and MPohoda; otherwise the fields keep their
            // previous values.
            if ((Settings.SyncType).In(Constants.SyncTypeEnum.MServer, Constants.SyncTypeEnum.MPohoda))
            {
                var credentials = ApplicationService.LoadServerCredentials(Company.Id);
                ServerUserName = credentials.MServerUserName;
                ServerPassword = credentials.MServerPassword;
                MphUserName = credentials.MphUserName;
            }

            SyncText = Company.IsTestCompany ? Strings.SyncTextWithPackagesForTestCompany : Strings.SyncTextWithPackages;
            // When the stored settings still need a PIN, leaving the page stays blocked until a
            // save succeeds.
            IsPinNeededBeforeExiting = Settings.IsNeededToFillPin();
            // Cleared before OldBackupPassword is loaded, so the form opens out of change mode.
            IsBackupPasswordChanged = false;
            OldBackupPassword = ApplicationService.LoadBackupPassword(Company.Id);
            bool isBackupPassEmpty = string.IsNullOrEmpty(OldBackupPassword);
            // Changes the switch only when it disagrees with whether a password is stored. The
            // suppression flag is set first so that turning it off here does not show the
            // confirmation dialog.
            if (IsBackupPasswordActivated != !isBackupPassEmpty)
            {
                IsTurnOffBackupSecurityWarningDialogDisabled = true;
                IsBackupPasswordActivated = !isBackupPassEmpty;
            }
            // Loaded without a matching switch, because package security is read directly from
            // Settings.IsPackageSecured.
            OldPackagePassword = ApplicationService.LoadPackagePassword(Company.Id);

        }
        /// <summary>
        /// Resetuje formulář.
        /// </summary>
        public void ResetForm()
        {
            // Published before the cached Settings is reread, so listeners can refresh the cache
            // that the next step reads.
            EventSystem.Publish<SettingsChangedEvent>();
            Settings = CompanyCacheProvider.Settings;
            // False skips resolving the certificate validity result on reset.
            InitSettingsForm(false);
        }

        /// <summary>
        /// Zkontroluje, zda je možné změnit status EET v závislosti na vystavených paragonech
        /// </summary>
        private async Task<bool> CanChangeEetIsUsed()
        {
            // With no documents sent with EET the change is allowed at once; otherwise the user
            // must confirm, and No blocks it.
            if (!SaleVoucherRepository.ExistsAnyDocumentWithEet())
                return true;

            var dialogService = DependencyService.Get<IDialogService>();
            if (await dialogService.ShowDialogAsync(Strings.Notification, Strings.DocumentsWithEetExists, Strings.Yes, Strings.No))
                return true;

            return false;
        }

        /// <summary>
        /// Nastavuje radiobuttony podle sync. type
        /// </summary>
        private void SetSyncType()
        {
            // Each flag compares with one sync type, so an unmatched SyncType leaves all three
            // false.
            if (Settings != null)
            {
                IsMServerSyncType = Settings.SyncType == SyncTypeEnum.MServer;
                IsPackageSyncType = Settings.SyncType == SyncTypeEnum.Package;
                IsMPohodaSyncType = Settings.SyncType == SyncTypeEnum.MPohoda;
            }
        }

        /// <summary>
        /// Načte cestu k adresáři packages pro UWP
        /// </summary>
        private async Task LoadPackageDirectory()
        {
            // Only UWP uses a separate package directory; elsewhere PackageDirectory is not
            // touched.
            if (Device.RuntimePlatform == "UWP")
            {
                var packagesDirectory = await DependencyService.Get<IPackageService>().GetPackagesPath(false).ConfigureAwait(false);
                PackageDirectory = packagesDirectory;
            }
        }

        private void SetSelectedOperationId()
        {
            // Example: Company.Operation 5 with an operation whose PhId is 5 selects 5; a null
            // operation or one missing from the list selects the -1 placeholder.
            var selectedOperationPhId = (Company.Operation.HasValue &&
                                          Operations.Any(i => i.PhId == Company.Operation.Value))
                ? Company.Operation.Value
                : -1;
            SelectedOperationPhId = selectedOperationPhId;
        }

        /// <summary>
        /// Načte informaci o certifikátu
        /// </summary>
        private async Task LoadCertificateInfo(String certificateAlias)
        {
            // Default "no certificate" info, used for a null alias and kept when the provider
            // cannot load the alias.
            var certificateInfo = new CertificateInfo
            {
                IsChosen = false,
                Label = Strings.NoCertificateChosen,
            };
            // A null alias returns without starting the background task.
            if (certificateAlias == null)
            {
                EetCertificateInfo = certificateInfo;
                return;
            }

            // Runs the provider in the background; a failed Init or any exception leaves the
            // default info, and exceptions are only logged.
            await Task.Run(async () =>
            {
                try
                {
                    var certificateProvider = AlredorDependencyContainerProvider.Container.Resolve<ICertificateProvider>();
                    if (await certificateProvider.Init(certificateAlias))
                    {
                        certificateInfo = certificateProvider.GetCertificateInfo();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionService.LogException(ex);
                }
            });
            // Assigned after the task, so the setter's notifications come after loading ends.
            EetCertificateInfo = certificateInfo;
        }


        private async Task CheckCertificateValidity(bool resolveEetCertificateValidity)
        {
            // The state is stored whether or not the result is resolved, so the colour, link and
            // date always match the last check.
            var checkCertificateValidityResult = EetCertificateInfoHelper.CheckCertificateValidity(EetCertificateInfo);
            CertificateValidityState = checkCertificateValidityResult.ValidityState;
            // Resolving the result is optional, so a form reset refreshes the state without
            // repeating that step.
            if (resolveEetCertificateValidity)
            {
                await EetCertificateInfoHelper.ResolveCheckCertificateValidityResult(checkCertificateValidityResult, false);
            }
        }
        private void SetCertificateValidityDate(CertificateInfo certificateInfo, CertificateValidityState validityState)
        {
            // Returns quietly when there is no certificate info yet, for example when the validity
            // state changes before loading finishes.
            if (certificateInfo == null)
            {
                return;
            }

            // Unknown uses DateTime.MinValue; IsCertificateValidityDateVisible depends only on
            // IsChosen, so it does not hide that value.
            switch (validityState)
            {
                case CertificateValidityState.Valid:
                case CertificateValidityState.Expired:
                case CertificateValidityState.AlmostExpired:
                    CertificateValidityDate = certificateInfo.ValidTo;
                    break;
                case CertificateValidityState.NotStarted:
                    CertificateValidityDate = certificateInfo.ValidFrom;
                    break;
                case CertificateValidityState.Unknown:
                    CertificateValidityDate = DateTime.MinValue;
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        #region EventHandling
        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // The base call runs first, so bindings are notified before a dialog that may revert
            // the value is shown.
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(IsEetUsed):
                    {
                        // Example: EET was on, the user turns it off, EET documents exist and the
                        // user answers No; the value is set back to true, which runs this handler
                        // again and records true as the original.
                        if (!IsEetUsed && IsEetUsedOriginalValue)
                        {
                            if (!await CanChangeEetIsUsed())
                                IsEetUsed = !IsEetUsed;
                        }
                        // Stores the value after any revert, so the next turn-off compares against
                        // the value the form really holds.
                        IsEetUsedOriginalValue = IsEetUsed;
                    }
                    break;
                case nameof(IsBackupPasswordActivated):
                    {
                        // Turning backup security off asks for confirmation unless
                        // InitSettingsForm set the suppression flag. Cancel turns it back on; OK
                        // keeps it off and clears the typed password fields.
                        if (!IsBackupPasswordActivated && !IsTurnOffBackupSecurityWarningDialogDisabled)
                        {
                            var confirm = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.TurnOffBackupSecurityConfirmation, Strings.Ok, Strings.Cancel);
                            IsBackupPasswordActivated = !confirm;
                            if (!IsBackupPasswordActivated)
                            {
                                BackupPassword = ConfirmBackupPassword = null;
                                IsBackupPasswordChanged = false;
                            }
                        }
                        // Cleared after each change, so only the single change made by
                        // InitSettingsForm skips the dialog.
                        IsTurnOffBackupSecurityWarningDialogDisabled = false;
                    }
                    break;
            }
        }
        /// <summary>
        /// Reacts to edits bound directly to Settings, refreshing computed properties and commands
        /// or correcting values that depend on them.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Turning off negative stock may be refused; the check and the revert are in
                // AllowNegativeStockQuantityChanged.
                case nameof(Settings.AllowNegativeStockQuantity):
                    AllowNegativeStockQuantityChanged();
                    break;
                case nameof(Settings.IsStockItemChildPrintingAllowed):
                    // Only informs the user; the dialog is not awaited and the value is kept.
                    if (!Settings.IsStockItemChildPrintingAllowed)
                    {
                        DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.ChildPrintingDisabled, Strings.Ok);
                    }
                    break;
                // Turning package security off also drops any typed package password and leaves
                // change mode.
                case nameof(Settings.IsPackageSecured):
                    RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                    RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                    RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));
                    if (!Settings.IsPackageSecured)
                    {
                        PackagePassword = ConfirmPackagePassword = null;
                        IsPackagePasswordChanged = false;
                    }
                    break;
                // The certificate icon, the label style, the "EET from" flag and the choose
                // command all depend on ChangeEetSecured.
                case nameof(Settings.ChangeEetSecured):
                    RaisePropertyChanged(nameof(ChooseCertificateImageSource));
                    RaisePropertyChanged(nameof(CertificateLabelStyle));
                    RaisePropertyChanged(nameof(IsEetUsedFromEnabled));
                    ChooseCertificateCommand?.RaiseCanExecuteChanged();
                    break;
                // Refreshes the backup directory values and the change-password command;
                // SelectBackupDirectoryCommand observes this property itself.
                case nameof(Settings.CreateBackupSecured):
                    RaisePropertyChanged(nameof(IsBackupDirectoryVisible));
                    RaisePropertyChanged(nameof(IsScrollableBackupDirectoryVisible));
                    RaisePropertyChanged(nameof(BackupDirectoryIcon));
                    ChangeBackupPasswordCommand.RaiseCanExecuteChanged();
                    break;
                // Turning automatic backup deletion off puts the count back to the default, so the
                // range check has a valid value if it is turned on again.
                case nameof(Settings.DeleteBackups):
                    if (!Settings.DeleteBackups)
                    {
                        Settings.BackupsToKeep = SettingsHelper.DefaultNumberOfBackupsToKeep;
                    }
                    break;
                // Turning deletion on with an invalid day limit resets the limit to the default,
                // or raises its change when it already has that value, so the entry re-validates.
                case nameof(Settings.DeleteSynchronizedDocuments):
                    if (Settings.DeleteSynchronizedDocuments && !IsDeleteDocumentsDayLimitValid)
                    {
                        if (Settings.DeleteDocumentsDayLimit != SettingsHelper.DefaultDeleteDocumentsDayLimit)
                            Settings.DeleteDocumentsDayLimit = SettingsHelper.DefaultDeleteDocumentsDayLimit;
                        else
                            Settings.RaiseDeleteDocumentsDayLimitChanged();
                    }
                    break;
            }
        }

        /// <summary>
        /// Refuses to turn negative stock off when stock is already negative, or would be through
        /// delayed documents or app-property items, and switches it back on after an unawaited
        /// notice. Otherwise the user setting copies the new value.
        /// </summary>
        private void AllowNegativeStockQuantityChanged()
        {
            if (!Settings.AllowNegativeStockQuantity)
            {
                var stockItemsQuantityState = StockItemsQuantityHelper.GetStockItemsQuantityState();

                if (stockItemsQuantityState == StockItemsQuantityState.Negative)
                {
                    DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.AllowNegativeStockQuantityTurnOffDisabled1, Strings.Ok);
                    Settings.AllowNegativeStockQuantity = true;
                    return;
                }
                else if (stockItemsQuantityState == StockItemsQuantityState.NegativeByDelayedDocumentItemsOrAppPropertyItems)
                {
                    DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.AllowNegativeStockQuantityTurnOffDisabled2, Strings.Ok);
                    Settings.AllowNegativeStockQuantity = true;
                    return;
                }
            }
            Settings.AllowNegativeStockQuantityUser = Settings.AllowNegativeStockQuantity;
        }

        #endregion
        #endregion

        #region Navigace
        /// <summary>
        /// Nothing to do when leaving this page.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Settings that could not be restored are highlighted; a failed backup password also
            // turns backup security on when backups are secured, so the password fields show.
            if (parameters.ContainsKey("SettingsNotRestored"))
            {
                var settingsInvalidValues = (SettingsInvalidValue)parameters["SettingsNotRestored"];
                if ((settingsInvalidValues & SettingsInvalidValue.BackupPass) == SettingsInvalidValue.BackupPass)
                {
                    if (Settings.CreateBackupSecured)
                    {
                        IsBackupPasswordActivated = true;
                    }
                }
                SettingsInvalidValue = settingsInvalidValues;
            }

            // A missing PIN from the security check keeps exit blocked until the PIN is set and
            // saved.
            if (parameters.ContainsKey("SettingsSecurityActionNeeded"))
            {
                var settingsInvalidValues = (SettingsInvalidValue)parameters["SettingsSecurityActionNeeded"];
                if ((settingsInvalidValues & SettingsInvalidValue.PinNullOrEmpty) == SettingsInvalidValue.PinNullOrEmpty)
                {
                    IsPinNeededBeforeExiting = true;
                }
                SettingsInvalidValue = settingsInvalidValues;
            }
        }
        #endregion

        #region VazbeníTřída [Binding Class]
        #region IDirtyFlagSupport
        /// <summary>
        /// Checks cheap differences first and returns at the first one: operation, server
        /// credentials, pending PIN, backup and package passwords, and the delete limit. Only then
        /// does it compare Settings with a freshly loaded copy.
        /// </summary>
        public bool IsFormDirty
        {
            get
            {
                // The same null-to-placeholder mapping as on save, so "no operation" matches the
                // -1 entry.
                var companyOperation = Company.Operation ?? -1;
                if (companyOperation != SelectedOperationPhId)
                {
                    return true;
                }

                // Missing credentials and empty fields both compare as empty strings, so null and
                // "" are not treated as a change.
                if (Settings.SyncType.In(Constants.SyncTypeEnum.MServer, Constants.SyncTypeEnum.MPohoda))
                {
                    var credentials = ApplicationService.LoadServerCredentials(Company.Id);
                    if ((credentials.MServerUserName ?? string.Empty) != (ServerUserName ?? string.Empty) ||
                        (credentials.MServerPassword ?? string.Empty) != (ServerPassword ?? string.Empty))
                    {
                        return true;
                    }
                }
                if (IsPinNeededBeforeExiting)
                {
                    return true;
                }

                #region BackupPass
                // Dirty when the switch differs from whether a password is stored, or when the
                // visible fields do not both equal the stored password.
                string backupPass = ApplicationService.LoadBackupPassword(Company.Id);
                if (string.IsNullOrEmpty(backupPass))
                {
                    if (IsBackupPasswordActivated)
                    {
                        return true;
                    }
                }
                else
                {
                    if (!IsBackupPasswordActivated)
                    {
                        return true;
                    }
                    if (IsBackupPasswordVisible)
                    {
                        if (!backupPass.Equals(BackupPassword) || !backupPass.Equals(ConfirmBackupPassword))
                            return true;
                    }
                }
                #endregion

                #region Package
                // Same rule as the backup password, with Settings.IsPackageSecured as the switch.
                string packagesPass = ApplicationService.LoadPackagePassword(Company.Id);
                if (string.IsNullOrEmpty(packagesPass))
                {
                    if (Settings.IsPackageSecured)
                    {
                        return true;
                    }
                }
                else
                {
                    if (!Settings.IsPackageSecured)
                    {
                        return true;
                    }
                    if (IsPackagePasswordVisible)
                    {
                        if (!packagesPass.Equals(PackagePassword) || !packagesPass.Equals(ConfirmPackagePassword))
                            return true;
                    }
                }
                #endregion

                // A pending invalid day limit with deletion on counts as a change.
                if (Settings.DeleteSynchronizedDocuments && !IsDeleteDocumentsDayLimitValid)
                {
                    return true;
                }

                // Reloaded on each read so the comparison uses the stored state, not the cached
                // Settings that the form edits.
                var savedSettings = SettingsRepository.GetActiveCompanySettings();
                // The form's EET values are written into Settings and the nulls in the saved copy
                // are replaced with their defaults, so both objects use the same form before
                // Equals runs.
                Settings.EetIsVerificationSendingMode = EetIsVerificationSendingMode;
                savedSettings.EetIsVerificationSendingMode = savedSettings.EetIsVerificationSendingMode ?? default;
                Settings.IsEetUsed = IsEetUsed;
                Settings.EetSaleMode = EetIsSimplifiedSaleMode ? (int)EetSaleMode.Simplified : (int)EetSaleMode.Standard;
                savedSettings.EetSaleMode = savedSettings.EetSaleMode ?? (int)EetSaleMode.Standard;
                Settings.EetCertificateAlias = EetCertificateInfo.IsChosen ? EetCertificateInfo.CertificateAlias : null;

                if (String.IsNullOrEmpty(Settings.BackupDirectory))
                {
                    Settings.BackupDirectory = DependencyService.Get<BackupServiceBase>().GetDefaultBackupDir();
                }

                // With deletion off the limit is taken from the saved copy, so a limit edited
                // while disabled does not mark the form dirty.
                if (!Settings.DeleteSynchronizedDocuments)
                {
                    Settings.DeleteDocumentsDayLimit = savedSettings.DeleteDocumentsDayLimit;
                }

                if (!IsIssuedUsed)
                {
                    Settings.Issued = null;
                }

                // The final answer depends on Settings.Equals, so the fields it compares decide
                // which remaining edits count as changes.
                return !Settings.Equals(savedSettings);
            }
        }
        public string ExistingChangesWarning => Strings.NonSavedChanges;
        /// <summary>
        /// With no PIN requirement pending, exit is allowed at once. Otherwise it is refused: a PIN
        /// error is shown and highlighted, and with no error the form is reset and PinReset is set.
        /// </summary>
        public async Task<bool> IsExitAllowedCheck()
        {
            if (IsPinNeededBeforeExiting)
            {
                var message = new StringBuilder();
                var invalidValue = SettingsInvalidValue.None;
                SettingsInvalidValue = invalidValue;
                // The same PIN rules as on save, so the same values block both saving and leaving.
                if (Settings.Pin != null || ConfirmPin != null)
                {
                    if (!IsPinValid)
                    {
                        message = message.ExtendText(Strings.PinDoesNotMatch);
                        invalidValue |= SettingsInvalidValue.PinMatch;
                    }
                }

                if (string.IsNullOrEmpty(Settings.Pin) && Settings.IsCheckPinAtStartup)
                {
                    message = message.ExtendText(Strings.PinMustBeFilled);
                    invalidValue |= SettingsInvalidValue.PinNullOrEmpty;
                }

                if (message.Length > 0)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.CanNotExitPage, message.ToString(), Strings.Ok);
                    SettingsInvalidValue = invalidValue;
                    return false;
                }
                else
                {
                    // No PIN error but a save is still needed: the form is reset from the cached
                    // settings and the PIN is marked for reset.
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.CanNotExitPage, Strings.PinMustBeFilled, Strings.Ok);
                    ResetForm();
                    SettingsInvalidValue = SettingsInvalidValue.PinReset;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs after the exit check; when exit was refused and a SynchronizationResultPage is on
        /// the navigation stack, it goes back one page.
        /// </summary>
        public async Task DoAfterIsExitAllowedChecked(bool isExitAllowedResult)
        {
            if (isExitAllowedResult)
                return;

            //Pokud jsme v nastavení po synchronizaci, musí se vrátit zpět
            if (Application.Current.MainPage is RootPage mainRootPage && mainRootPage.Detail is NavigationPage navigationPage)
            {
                // The stack is searched for a SynchronizationResultPage, which marks that the
                // settings were opened after a synchronisation.
                if (navigationPage.Navigation.NavigationStack.ToList().FirstOrDefault(i => i is SynchronizationResultPage) != null)
                {
                    await NavigationService.GoBackAsync();
                }
            }
        }
        #endregion

        /// <summary>
        /// Confirming the discard dialog resets the form from the cached settings; cancelling
        /// leaves every edit in place.
        /// </summary>
        public async void OnBackButtonPressed()
        {
            if (await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges, ExistingChangesWarning, Strings.Ok, Strings.Cancel))
            {
                ResetForm();
            }
        }

        /// <summary>
        /// Publishes SettingsChangedEvent so listeners can refresh the settings cache before the
        /// menu opens.
        /// </summary>
        public async Task OnMenuClicked()
        {
            EventSystem.Publish<SettingsChangedEvent>();
        }

        /// <summary>
        /// Returns false on every path; the dialog only decides whether the form is reset.
        /// </summary>
        public async Task<bool> OnCloseAppRequested()
        {
            if (await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.DiscardChanges, ExistingChangesWarning, Strings.Ok, Strings.Cancel))
            {
                ResetForm();
            }
            return false;
        }

        /// <summary>
        /// Reads IsBusy directly; IsFormBusyChanged is raised only when RaiseIsFormBusyChanged is
        /// called, not from the IsBusy setter.
        /// </summary>
        public bool IsFormBusy => IsBusy;

        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged()
        {
            IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy)));
        }
        #endregion
    }
    #endregion

}
