/*
 * Backs the EET settings tab. It keeps local copies of the EET flags and the chosen certificate,
 * loads them from `Settings` in `InitializeForm`, and copies them back in
 * `CleanUnintendedEetChanges` before save or cleanup. Choosing a certificate goes through a
 * platform chooser. The certificate is then loaded on a background thread and checked for
 * validity. The resulting validity state drives the shown date, its colour and the warning link.
 * The cash register ID is checked against a pattern and the business premises ID for positivity.
 * Switching EET off while EET documents exist needs confirmation. Saving the view-model state only
 * clears a stale stored document EET status.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.Views.SettingsPage.Tabs;
using Prism.Commands;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using Velsara.Eet.Clients;
using Velsara.Eet.Models;
using Velsara.Eet.Security;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using UIConstants = ralsaLio.Constants.UIConstants;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    [BindViewModelToView(typeof(SettingsEetTabPage))]
    public class SettingsEetTabPageViewModel : SettingsTabPageViewModelBase
    {
        #region Properties

        public ILinkCommandProvider LinkCommandProvider
        {
            // Resolved once on first access and reused afterwards.
            get { return linkCommandProvider ?? (linkCommandProvider = ContainerProvider.Resolve<ILinkCommandProvider>()); }
        }

        public bool IsEetUsed
        {
            get => isEetUsed;
            set
            {
                if (isEetUsed == value)
                    return;

                // The "used from" field's visibility and enabled state both depend on this flag,
                // so their bindings are refreshed too.
                isEetUsed = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsEetUsedFromVisible));
                RaisePropertyChanged(nameof(IsEetUsedFromEnabled));
            }
        }

        public CertificateInfo EetCertificateInfo
        {
            get => eetCertificateInfo;
            set
            {
                // Allow assign of the same value.
                eetCertificateInfo = value;
                // The premises ID rule changes depending on whether a certificate is chosen, so it
                // is re-checked whenever the certificate changes.
                RaisePropertyChanged();

                RaisePropertyChanged(nameof(IsCertificateValidityDateVisible));
                ValidateEetBusinessPremisesId();

                // The date follows the current validity state. When `CheckCertificateValidity`
                // later changes that state, its setter recomputes the date.
                SetCertificateValidityDate(eetCertificateInfo, CertificateValidityState);
            }
        }

        /// <summary>
        /// Private because it is only set from `CheckCertificateValidity`. Each change recomputes
        /// the shown date and refreshes its colour and the warning link's visibility.
        /// </summary>
        private CertificateValidityState CertificateValidityState
        {
            get => certificateValidityState;
            set
            {
                if (certificateValidityState == value)
                    return;

                certificateValidityState = value;
                SetCertificateValidityDate(EetCertificateInfo, certificateValidityState);

                RaisePropertyChanged(nameof(CertificateValidityDateColor));
                RaisePropertyChanged(nameof(IsInvalidCertificateLinkVisible));
            }
        }
        
        public DateTime CertificateValidityDate
        {
            get => certificateValidityDate;
            set
            {
                if (certificateValidityDate == value)
                    return;

                certificateValidityDate = value;
                RaisePropertyChanged();
            }
        }

        public bool IsCashRegisterIdInvalid
        {
            get => isCashRegisterIdInvalid;
            set
            {
                if (isCashRegisterIdInvalid == value)
                    return;

                isCashRegisterIdInvalid = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ColorOfCashRegisterIdEntry));
            }
        }

        public bool IsEetBusinessPremisesInvalid
        {
            get => isEetBusinessPremisesInvalid;
            set
            {
                if (isEetBusinessPremisesInvalid == value)
                    return;
                
                isEetBusinessPremisesInvalid = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ColorOfBusPremisesIdEntry));
            }
        }

        public bool EetIsSimplifiedSaleMode
        {
            get => eetIsSimplifiedSaleMode;
            set
            {
                if (eetIsSimplifiedSaleMode == value)
                    return;

                eetIsSimplifiedSaleMode = value;
                RaisePropertyChanged();
            }
        }

        public bool EetIsVerificationSendingMode
        {
            get => eetIsVerificationSendingMode;
            set
            {
                if(eetIsVerificationSendingMode == value)
                    return;

                eetIsVerificationSendingMode = value;
                RaisePropertyChanged();
            }
        }

        public string FinancialAdministrationServer => RalsaLioEetClient.ActiveCompanyEetConfiguration.EnvironmentName;

        /// <summary>
        /// Holds the last accepted value of `IsEetUsed`, so `OnPropertyChanged` can tell a
        /// true-to-false switch apart from other changes. It starts false, so loading true from
        /// settings never prompts.
        /// </summary>
        private bool IsEetUsedOriginalValue { get; set; }
        public bool IsEetEditable => ParentViewModel.IsEditable && Settings.ChangeEetSecured;
        /// <summary>
        /// On UWP the "used from" field stays visible even while EET is off.
        /// </summary>
        public bool IsEetUsedFromVisible => IsEetUsed || DeviceInfo.Platform == DevicePlatform.UWP;
        public bool IsEetUsedFromEnabled => IsEetUsed && IsEetEditable;
        public string ChooseCertificateImageSource => IsEetEditable 
                                                          ? ImageConstants.EetChooseCertificate 
                                                          : ImageConstants.EetChooseCertificateDisabled;

        public Style CertificateLabelStyle => IsEetEditable
                                                ? UIConstants.Styles.SettingsValueLabelStyle 
                                                : UIConstants.Styles.DisabledSettingsValueLabelStyle;

        public bool IsCertificateValidityDateVisible => EetCertificateInfo != null 
                                                        && EetCertificateInfo.IsChosen;

        /// <summary>
        /// Unknown and Valid states show black, NotStarted and Expired show red, and AlmostExpired
        /// shows a separate RGB colour. Any other enum value throws.
        /// </summary>
        public Color CertificateValidityDateColor
        {
            get
            {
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
                        throw new EnumValueNotImplementedException<CertificateValidityState>(CertificateValidityState);
                }
            }
        }

        /// <summary>
        /// The link to the invalid-certificate information appears exactly for the states that are
        /// not shown in black.
        /// </summary>
        public bool IsInvalidCertificateLinkVisible
        {
            get
            {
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
                        throw new EnumValueNotImplementedException<CertificateValidityState>(CertificateValidityState);
                }
            }
        }

        public Color ColorOfBusPremisesIdEntry => GetValidityColor(IsEetBusinessPremisesInvalid);
        public Color ColorOfCashRegisterIdEntry => GetValidityColor(IsCashRegisterIdInvalid);

        #endregion

        private ILinkCommandProvider linkCommandProvider;
        private bool isEetUsed;
        private CertificateInfo eetCertificateInfo;
        private CertificateValidityState certificateValidityState;
        private DateTime certificateValidityDate;
        private bool isCashRegisterIdInvalid;
        private bool isEetBusinessPremisesInvalid;
        private bool eetIsSimplifiedSaleMode;
        private bool eetIsVerificationSendingMode;
        /// <summary>
        /// Accepts 0 to 20 characters drawn from ASCII letters, digits, space and `.,:;/#-_`. For
        /// example, "KASA-01" matches, while "KASA@1" or a 21-character value does not.
        /// </summary>
        private string RegularExpression = @"^[0-9a-zA-Z\.,:;/#\-_ ]{0,20}$";

        public SettingsEetTabPageViewModel(SettingsPageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        #region Overrides

        /// <summary>
        /// When the user switches EET off while it was on, and documents with EET exist and the
        /// user declines, the flag is flipped back to true. That nested change re-enters this
        /// method with `IsEetUsed` true, skips the prompt and records true. After the await, the
        /// outer call also records the current value.
        /// </summary>
        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(IsEetUsed))
            {
                if (!IsEetUsed && IsEetUsedOriginalValue)
                {
                    if (!await CanChangeEetIsUsed())
                        IsEetUsed = !IsEetUsed;
                }

                IsEetUsedOriginalValue = IsEetUsed;
            }
            else if (args.PropertyName == nameof(IsEetEditable))
            {
                // `IsEetEditable` is raised from `OnSettingsPropertyChanged`. The image, label
                // style and "used from" enabled state all derive from it.
                RaisePropertyChanged(nameof(ChooseCertificateImageSource));
                RaisePropertyChanged(nameof(CertificateLabelStyle));
                RaisePropertyChanged(nameof(IsEetUsedFromEnabled));
            }
        }

        public override Task ExecuteSaveViewModelState()
        {
            // The only view-model state this tab persists is the cleanup of a stored document EET
            // status.
            return CleanCurrentDocumentEetStatusIfNeeded();
        }

        public override void CleanUnintendedSettingsChanges(Settings dbSettings)
        {
            base.CleanUnintendedSettingsChanges(dbSettings);
            // The local flags and the certificate alias overwrite whatever the settings object
            // holds, so settings always match what the tab shows.
            CleanUnintendedEetChanges();
        }

        public override void PrepareSettingsBeforeSave()
        {
            base.PrepareSettingsBeforeSave();
            CleanUnintendedEetChanges();
        }
        
        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            // The required-field checks apply only when a certificate is chosen. With a
            // certificate and no premises ID, both the "must be filled" and the "must be number"
            // messages are added, because the validation flag treats null as invalid in that case.
            if (EetCertificateInfo.IsChosen)
            {
                if (Settings.EetBusinessPremisesId == null)
                {
                    message.ExtendText(Strings.EetBusinessPremisesIdMustBeFilled);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.EetBusinessPremisesId);
                }

                if (string.IsNullOrEmpty(Settings.EetCashRegisterId))
                {
                    message.ExtendText(Strings.EetCashRegisterIdMustBeFilled);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.EetCashRegisterId);
                }

                if (IsEetBusinessPremisesInvalid)
                {
                    message.ExtendText(Strings.EetBusinessPremisesIdMustBeNumber);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.EetBusinessPremisesId);
                }

                if (Settings.EetTimeout == null)
                {
                    message.ExtendText(Strings.EetTimeoutMustBeFilled);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.EetTimeout);
                }
            }

            // Invalid characters in the cash register ID are reported whether or not a certificate
            // is chosen.
            if (IsCashRegisterIdInvalid)
            {
                message.ExtendText(Strings.EetCashRegisterIdContainsInvalidChar);
                SetSettingsInvalidValueIfDefault(SettingsInvalidValue.EetCashRegisterId);
            }
        }

        public override async Task OnSettingsPropertyChanged(string propertyName)
        {
            await base.OnSettingsPropertyChanged(propertyName);
            if (propertyName == nameof(Settings.ChangeEetSecured))
            {
                RaisePropertyChanged(nameof(IsEetEditable));
            }
            else if (propertyName == nameof(Settings.EetCashRegisterId))
            {
                ValidateEetCashRegisterId();
            }
            else if (propertyName == nameof(Settings.EetBusinessPremisesId))
            {
                ValidateEetBusinessPremisesId();
            }
        }
        #endregion

        #region Command ChooseCertificate

        private DelegateCommand chooseCertificateCommand;
        /// <summary>
        /// Created once. Prism re-evaluates `CanExecute` whenever `IsBusy` or `IsEetEditable` raise
        /// a change.
        /// </summary>
        public DelegateCommand ChooseCertificateCommand => chooseCertificateCommand ??
                                                           (chooseCertificateCommand = new DelegateCommand(
                                                               ExecuteChooseCertificate,
                                                               CanExecuteChooseCertificate)
                                                           .ObservesProperty(() => IsBusy)
                                                           .ObservesProperty(() => IsEetEditable));

        private bool CanExecuteChooseCertificate()
        {
            return !IsBusy && IsEetEditable;
        }

        private async void ExecuteChooseCertificate()
        {
            try
            {
                var certChooser = DependencyService.Get<IEetCertificateChooser>();
                var config = RalsaLioEetClient.ActiveCompanyEetConfiguration;
                // The chooser receives the current alias when a certificate is chosen, and
                // otherwise the company's tax identification number.
                config.CertificateAlias = EetCertificateInfo.IsChosen
                                              ? EetCertificateInfo.CertificateAlias
                                              : ParentViewModel.Company.TaxIdentificationNumber;
                var certificateAlias = await ContainerProvider.Resolve<IControlIdService>().ExecuteWithAssociatedControlId(() => certChooser.ChooseCertificate(config), "ChooseCertificateButton");
                // A null alias from the chooser results in the "no certificate chosen" info.
                await LoadCertificateInfo(certificateAlias);
                await CheckCertificateValidity();
            }
            catch (Exception e)
            {
                // Any exception from the chooser or the validity check is logged and reported to
                // the user as the device not supporting certificate selection.
                ExceptionService.LogException(e);
                await DependencyService
                    .Get<IDialogService>()
                    .ShowDialogAsync(Strings.Error, Strings.DeviceDoesNotSupportCertificateSelection, Strings.Ok);
            }
        }

        /// <summary>
        /// With null info, the date is left unchanged. An Unknown state shows `DateTime.MinValue`.
        /// NotStarted shows `ValidFrom`, the date the certificate becomes valid. Every other known
        /// state shows `ValidTo`.
        /// </summary>
        private void SetCertificateValidityDate(CertificateInfo certificateInfo, CertificateValidityState validityState)
        {
            if (certificateInfo == null)
                return;

            switch (validityState)
            {
                case CertificateValidityState.Unknown:
                    CertificateValidityDate = DateTime.MinValue;
                    break;
                case CertificateValidityState.Valid:
                case CertificateValidityState.Expired:
                case CertificateValidityState.AlmostExpired:
                    CertificateValidityDate = certificateInfo.ValidTo;
                    break;
                case CertificateValidityState.NotStarted:
                    CertificateValidityDate = certificateInfo.ValidFrom;
                    break;
                default:
                    throw new EnumValueNotImplementedException<CertificateValidityState>(validityState);
            }
        }

        private async Task LoadCertificateInfo(string certificateAlias)
        {
            // This default is kept when the alias is null, when provider initialization returns
            // false, or when the provider throws.
            var certificateInfo = new CertificateInfo { IsChosen = false, Label = Strings.NoCertificateChosen };
            if (certificateAlias == null)
            {
                EetCertificateInfo = certificateInfo;
                return;
            }

            // Provider initialization and reading run on the thread pool. Exceptions are logged
            // and swallowed, so the method still assigns the default info.
            await Task.Run(async () =>
            {
                try
                {
                    var certificateProvider = AlredorDependencyContainerProvider.Container.Resolve<ICertificateProvider>();
                    if (await certificateProvider.Init(certificateAlias))
                        certificateInfo = certificateProvider.GetCertificateInfo();
                    // it still shows EET selection option if the certificate was chosen and then removed from certificate store.
                }
                catch (Exception e)
                {
                    ExceptionService.LogException(e);
                }
            });
            EetCertificateInfo = certificateInfo;
        }

        private async Task CheckCertificateValidity()
        {
            var validityResult = ContainerProvider.Resolve<IEetCertificateValidityService>().CheckCertificateValidity(EetCertificateInfo);
            // The state is assigned on the main thread because its setter raises change
            // notifications for bound UI.
            await MainThread.InvokeOnMainThreadAsync(() => CertificateValidityState = validityResult.ValidityState);
            // The warning is shown only after the state is updated, so the page already reflects
            // the result.
            await ContainerProvider.Resolve<IEetCertificateValidityService>().ShowWarningIfCertificateIsInvalid(validityResult);
        }

        /// <summary>
        /// Returns true without a dialog when no sale voucher with EET exists. Otherwise it returns
        /// the user's Yes or No.
        /// </summary>
        private async Task<bool> CanChangeEetIsUsed()
        {
            if (!ContainerProvider.Resolve<SaleVoucherRepository>().ExistsAnyDocumentWithEet())
                return true;

            var confirmationResult = await DependencyService.Get<IDialogService>()
                                                 .ShowDialogAsync(Strings.Notification,
                                                                  Strings.DocumentsWithEetExists,
                                                                  Strings.Yes,
                                                                  Strings.No);
            if (confirmationResult)
                return true;

            return false;
        }

        public override async Task InitializeForm()
        {
            await base.InitializeForm();

            var eetCertificateValidityService = ContainerProvider.Resolve<IEetCertificateValidityService>();
            // The validity service can ask for this tab to be shown, and assigning it as the
            // parent's current view model switches to it.
            if (eetCertificateValidityService.IsEetTabPageOpeningRequested())
                ParentViewModel.CurrentViewModel = this;

            // The certificate is loaded before the validity check, which reads
            // `EetCertificateInfo`. `IsEetUsed` is set last, and because the original value is
            // still false, this never triggers the confirmation.
            await LoadCertificateInfo(Settings.EetCertificateAlias);
            await CheckCertificateValidity();
            // Only a sale mode of 1 counts as simplified. `CleanUnintendedEetChanges` writes back
            // 1 or 0.
            EetIsSimplifiedSaleMode = Settings.EetSaleMode == 1;
            // A null stored value counts as off.
            EetIsVerificationSendingMode = Settings.EetIsVerificationSendingMode ?? false;
            IsEetUsed = Settings.IsEetUsed;
        }

        #endregion

        #region Methods

        private void CleanUnintendedEetChanges()
        {
            Settings.EetIsVerificationSendingMode = EetIsVerificationSendingMode;
            Settings.IsEetUsed = IsEetUsed;
            Settings.EetSaleMode = EetIsSimplifiedSaleMode ? 1 : 0;
            // An alias is stored only for a chosen certificate. Otherwise null is stored.
            Settings.EetCertificateAlias = EetCertificateInfo.IsChosen ? EetCertificateInfo.CertificateAlias : null;
        }

        private async Task CleanCurrentDocumentEetStatusIfNeeded()
        {
            var status = AppProperties.ApplicationProperty.GetPropertyValue<int>("DocumentEetStatus");

            // Nothing is stored, so there is nothing to clear.
            if (status == null)
                return;

            // The expected status is 1 when EET applies at the current time and 7 otherwise. A
            // stored status that differs is saved as null.
            var expectedStatus = RalsaLioEetClient.IsEetUsed(DateTimeOffset.Now)
                                     ? 1
                                     : 7;

            if (status != expectedStatus)
                await AppProperties.ApplicationProperty.SavePropertyValueAsync("DocumentEetStatus", null, true);
        }

        private void ValidateEetCashRegisterId()
        {
            // A null ID is tested as an empty string, which matches because zero length is
            // allowed. The 250 ms timeout makes a slow match throw `RegexMatchTimeoutException`
            // instead of blocking.
            IsCashRegisterIdInvalid = !Regex.IsMatch(Settings.EetCashRegisterId ?? string.Empty,
                RegularExpression,
                RegexOptions.IgnoreCase,
                TimeSpan.FromMilliseconds(250));
        }
        
        /// <summary>
        /// Public and called both from the certificate setter and on settings changes. Without a
        /// chosen certificate, null is accepted and any value must be positive. With a chosen
        /// certificate, the value must be present and positive. For example, 0 is invalid in both
        /// cases, and null is invalid only with a certificate.
        /// </summary>
        public void ValidateEetBusinessPremisesId()
        {
            if (EetCertificateInfo == null || !EetCertificateInfo.IsChosen)
            {
                IsEetBusinessPremisesInvalid =
                    Settings.EetBusinessPremisesId != null && !(Settings.EetBusinessPremisesId.Value >  0);
            }
            else
            {
                IsEetBusinessPremisesInvalid =
                    Settings.EetBusinessPremisesId == null || !(Settings.EetBusinessPremisesId.Value > 0);
            }
        }

        /// <summary>
        /// Shared by both ID entries: red when invalid, black otherwise.
        /// </summary>
        private Color GetValidityColor(bool isInvalid)
        {
            if(isInvalid)
                return Color.Red;

            return Color.Black;
        }
        #endregion
    }
}
