using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Exceptions;
using ralsaLio.Converters;
using ralsaLio.Utils;
using ralsaLio.Api;
using ralsaLio.Navigation;
using ralsaLio.License.Services;
using ralsaLio.Providers;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.AppCenter;

namespace ralsaLio.ViewModels
{
    internal class AboutPageViewModel
        : BindableBase, IViewModelWithNavigationService
    {
        /// <summary>
        /// Upper bound, in days, for showing the remaining-day count next to the expiry date; at 31
        /// or more days only the date is shown.
        /// </summary>
        private const int LicenceRemainingDaysWarningLimit = 30;

        private ILinkCommandProvider linkCommandProvider;
        /// <summary>
        /// Resolved lazily from the container on first read and reused afterwards.
        /// </summary>
        public ILinkCommandProvider LinkCommandProvider => this.linkCommandProvider ??= ContainerProvider.Resolve<ILinkCommandProvider>();

        public INavigationService NavigationService { get; }

        private string copyright;
        public string Copyright
        {
            get { return this.copyright; }
            set
            {
                this.copyright = value;
                this.RaisePropertyChanged("Copyright");
            }
        }

        private string author;
        public string Author
        {
            get { return author; }
            set
            {
                author = value;
                this.RaisePropertyChanged("Author");
            }
        }

        private bool isBusy;
        /// <summary>
        /// Private on purpose: only the commands below toggle it, and ObservesProperty re-queries
        /// their CanExecute whenever a real change raises the notification.
        /// </summary>
        private bool IsBusy
        {
            get => this.isBusy;
            set
            {
                if ((this.isBusy != value))
                {
                    this.isBusy = value;
                    this.RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Zero when the active company has no expiry date, so callers treat a missing date like an
        /// expired licence; otherwise the resolved service is asked again on every read.
        /// </summary>
        private int LicenceRemainingDays => !this.LicenceValidTo.HasValue
                    ? 0
                    : ContainerProvider
                    .Resolve<ILicenceCalculationService>()
                    .GetRemainingLicenceDays()
;
        private DateTimeOffset? LicenceValidTo => CompanyCacheProvider.ActiveCompany?.LicenseValidTo;

        public string LicenceValidToLabel
        {
            get
            {
                string label = Resources.Strings.EndOfLicenceValidity;

                int remainingDays = LicenceRemainingDays;

                // The suffix is added only for 1 to 30 remaining days; a missing date, an expired
                // licence or a distant expiry keep the plain label.
                if (!this.LicenceValidTo.HasValue || remainingDays <= 0 || (remainingDays > AboutPageViewModel.LicenceRemainingDaysWarningLimit))
                {
                    return label;
                }

                label = $"{label} ({Resources.Strings.RemainingDaysCount})";

                return label;
            }
        }

        public string LicenceValidToText
        {
            get
            {
                // Returning null here also hides the licence block, because IsLicenseInfoVisible
                // tests this text.
                if (!this.LicenceValidTo.HasValue)
                {
                    return null;
                }

                int remainingDays = LicenceRemainingDays;
                if (remainingDays <= 0)
                {
                    return null;
                }

                DateTimeOffset validTo = this.LicenceValidTo.Value;

                // Only the date part is used, formatted as day, month and four-digit year
                // separated by ". ".
                var text = validTo.Date.ToString("d. M. yyyy");

                if (remainingDays <= AboutPageViewModel.LicenceRemainingDaysWarningLimit)
                {
                    // For example, with 12 days left the formatted date gets " (12)" appended;
                    // with 45 days it stays unchanged.
                    text += $" ({remainingDays})";
                }

                return text;
            }
        }

        /// <summary>
        /// Compares against a literal 30 rather than the constant, and is also red when no date
        /// exists (remaining days 0), though the block is then hidden.
        /// </summary>
        public Xamarin.Forms.Color RemainingDaysColor => LicenceRemainingDays <= 30
            ? Xamarin.Forms.Color.Red
            : Xamarin.Forms.Color.Black;

        public bool IsLicenseInfoVisible => this.LicenceValidToText != null;

        public bool IsMphVariantInfoVisible => CompanyCacheProvider.Settings?.SyncType == Constants.SyncTypeEnum.MPohoda;
        public string MphVariantText
        {
            get
            {
                if (!this.IsMphVariantInfoVisible || CompanyCacheProvider.ActiveCompany == null)
                {
                    return null;
                }

                // The trailing space separates this text from MphVariantLinkText when both are
                // shown side by side.
                return new MphVariantTypeConverter().Convert(CompanyCacheProvider.ActiveCompany.MphVariant) + " ";
            }
        }

        public string MphVariantLinkText => !this.IsMphStartVariant
                    ? null
                    : $"({Strings.VariantsComparisonAndPriceList})"
;
        /// <summary>
        /// True only when an active company exists and its variant is None; a missing company gives
        /// false.
        /// </summary>
        public bool IsMphStartVariant => CompanyCacheProvider.ActiveCompany?.MphVariant == MphVariantType.None;

        public string AppIcon
        {
            get
            {
                // The version name is inserted into the AboutIcon format string, so Dev, Beta and
                // Store builds each get their own icon; any other enum value throws.
                return Constants.ApplicationVersion.GetVersion() switch
                {
                    Constants.ApplicationVersionEnum.Dev => string.Format(Constants.ImageConstants.AboutIcon, "Dev"),

                    Constants.ApplicationVersionEnum.Beta => string.Format(Constants.ImageConstants.AboutIcon, "Beta"),

                    Constants.ApplicationVersionEnum.Store => string.Format(Constants.ImageConstants.AboutIcon, "Prod"),

                    _ => throw new ApplicationVersionEnumValueNotImplementedException(),
                };
            }
        }

        /// <summary>
        /// Combines version, build number and build date, e.g. "version (build) day. month. year".
        /// </summary>
        public string AppVersion => $"{AppInfo.Instance.Version} ({AppInfo.Instance.Build}) {AppInfo.Instance.BuildDate:d. M. yyyy}";

        public string AppName => AppInfo.Instance.Name;

        public bool IsRateAppVisible
        {
            get
            {
                // The rating entry is hidden only for beta builds running on iOS; every other
                // combination shows it.
                if (Device.RuntimePlatform == Device.iOS
                    && Constants.ApplicationVersion.GetVersion() == Constants.ApplicationVersionEnum.Beta)
                {
                    return false;
                }

                return true;
            }
        }

        public AboutPageViewModel(INavigationService navigationService)
        {
            // Records the page-opened event as soon as the view model is created, before any
            // property is read.
            AppCenterEventService.InvokeEvent(AppCenterEvent.AboutPageOpened);

            this.NavigationService = navigationService;

            this.Copyright = string.Format(Strings.Copyright, AppInfo.Instance.BuildDate.Year);
            this.Author = Strings.AppAuthor;
        }

        private DelegateCommand<Type> openSendMessagePageCommand;
        public DelegateCommand<Type> OpenSendMessagePageCommand =>
            this.openSendMessagePageCommand ??= new DelegateCommand<Type>(ExecuteOpenSendMessagePageCommand, CanExecuteOpenSendMessagePageCommand)
            .ObservesProperty(() => IsBusy);

        /// <summary>
        /// Navigates to the page whose type name is passed as the command parameter; the finally
        /// block clears IsBusy even if navigation throws.
        /// </summary>
        async void ExecuteOpenSendMessagePageCommand(Type pageType)
        {
            this.IsBusy = true;
            try
            {
                await this.NavigationService.NavigateToAsync(pageType.Name);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        bool CanExecuteOpenSendMessagePageCommand(Type pageType)
        {
            return !this.IsBusy;
        }

        private DelegateCommand openStoreCommand;
        public DelegateCommand OpenStoreCommand =>
            this.openStoreCommand ??= new DelegateCommand(ExecuteOpenStoreCommand, CanExecuteOpenStoreCommand)
            .ObservesProperty(() => IsBusy);

        async void ExecuteOpenStoreCommand()
        {
            this.IsBusy = true;
            try
            {
                // Store errors are logged and their message shown in a dialog instead of leaving
                // the async void method.
                await DependencyService.Get<IApplicationService>().OpenStore();
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ex.Message, Strings.Ok);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
        bool CanExecuteOpenStoreCommand()
        {
            return !this.IsBusy;
        }

        private DelegateCommand openLimitsPageCommand;
        public DelegateCommand OpenLimitsPageCommand =>
            this.openLimitsPageCommand ??= new DelegateCommand(this.ExecuteOpenLimitsPageCommand, this.CanExecuteOpenLimitsPageCommand);

        /// <summary>
        /// Not tied to IsBusy, so it can run while another command is busy.
        /// </summary>
        async void ExecuteOpenLimitsPageCommand() => await this.NavigationService.NavigateToAsync(nameof(Views.LimitsPage));

        bool CanExecuteOpenLimitsPageCommand()
        {
            return true;
        }

        private DelegateCommand phoneSupportCommand;
        public DelegateCommand PhoneSupportCommand =>
            phoneSupportCommand ??= new DelegateCommand(this.ExecutePhoneSupportCommand, this.CanExecutePhoneSupportCommand);

        async void ExecutePhoneSupportCommand()
        {
            try
            {
                // Spaces are stripped from the localized support number before dialing, since the
                // resource text may contain them for display.
                PhoneDialer.Open(Strings.SupportPhoneContact.Replace(" ", string.Empty));
            }
            catch (FeatureNotSupportedException exception)
            {
                ExceptionService.LogException(exception);

                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.CallNotSupported, Strings.Ok);
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);

                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.CallFailed, Strings.Ok);
            }
        }

        bool CanExecutePhoneSupportCommand()
        {
            return true;
        }
    }
}
