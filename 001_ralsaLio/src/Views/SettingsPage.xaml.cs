/*
 * Runs a tabbed settings screen that creates its own view model, passes field validity to it and
 * reacts to the validation results it sends back. The constructor builds the XAML controls, makes
 * the view model the binding context, hooks text and size handlers, binds four page properties to
 * the view model, and then removes or selects tabs. The text handlers compute the cash register
 * and business premises validity flags, which flow to the view model through one-way-to-source
 * bindings. SettingsInvalidValue and EetCertificateInfo flow back from the view model, and a
 * change of SettingsInvalidValue moves the user to the tab and entry at fault. ClearInstance
 * undoes the constructor's handler subscriptions and empties the entries' behavior lists.
 */
namespace ralsaLio.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ralsaLio.Constants;
    using ralsaLio.Controls;
    using ralsaLio.Behaviors;
    using ralsaLio.Models;
    using ralsaLio.Resources;
    using ralsaLio.Utils;
    using ralsaLio.ViewModels;
    using ralsaLio.Views.Interfaces;
    using Prism;
    using Velsara.Eet.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : TabbedPage, IFirstPageInNavigationStack, IClearInstance
    {
        /// <summary>
        /// Holds the same text as the name of the business premises entry field this page uses, for
        /// code that refers to that field by name.
        /// </summary>
        public static string EetBusinessPremisesIdFocusable = "EetBusinessPremisesIdEntry";

        /// <summary>
        /// Pattern for the cash register id: 0 to 20 characters, each a letter, a digit, a space or
        /// one of . , : ; / # - _. For example "POS-1/A" matches and "POS@1" fails on the @. An
        /// empty string matches because the count may be zero, and a 21-character string fails on
        /// length alone.
        /// </summary>
        private static string RegularExpression = "^[0-9a-zA-Z\\.,:;/#\\-_ ]{0,20}$";



        /// <summary>
        /// Defaults to true so the field counts as valid before anything is typed. The value
        /// reaches the view model through the one-way-to-source binding set in the constructor, so
        /// the OneWay default mode here does not decide the flow.
        /// </summary>
        public static readonly BindableProperty IsCashRegisterIdValidProperty = BindableProperty.Create(
            propertyName: "IsCashRegisterIdValid",
            returnType: typeof(bool),
            declaringType: typeof(SettingsPage),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null
            );

        /// <summary>
        /// Its default mode is TwoWay, but the constructor binds it explicitly with OneWayToSource.
        /// The page therefore writes this value and never reads it back from the view model.
        /// </summary>
        public static readonly BindableProperty IsEetBusinessPremisesIdValidProperty = BindableProperty.Create(
            propertyName: "IsEetBusinessPremisesIdValid",
            returnType: typeof(bool),
            declaringType: typeof(SettingsPage),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null
            );

        public bool IsCashRegisterIdValid
        {
            get => (bool)GetValue(IsCashRegisterIdValidProperty);
            set => SetValue(IsCashRegisterIdValidProperty, value);
        }

        public bool IsEetBusinessPremisesIdValid
        {
            get => (bool)GetValue(IsEetBusinessPremisesIdValidProperty);
            set => SetValue(IsEetBusinessPremisesIdValidProperty, value);
        }

        /// <summary>
        /// BindableProperty for Eet certificate info
        /// </summary>
        public static readonly BindableProperty EetCertificateInfoProperty = BindableProperty.Create(
            propertyName: "EetCertificateInfo",
            returnType: typeof(CertificateInfo),
            declaringType: typeof(SettingsPage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        /// <summary>
        /// BindableProperty for SettingsInvalidValue
        /// </summary>
        public static readonly BindableProperty SettingsInvalidValueProperty = BindableProperty.Create(
            propertyName: "SettingsInvalidValue",
            returnType: typeof(SettingsInvalidValue),
            declaringType: typeof(SettingsPage),
            defaultValue: SettingsInvalidValue.None,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: OnSettingsInvalidValuePropertyChanged,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);


        /// <summary>
        /// HandleEetBusinessPremisesIdChanged reads this to learn whether a certificate is chosen.
        /// It is filled from the view model through a one-way binding.
        /// </summary>
        public CertificateInfo EetCertificateInfo
        {
            get => (CertificateInfo)GetValue(EetCertificateInfoProperty);
            set => SetValue(EetCertificateInfoProperty, value);
        }

        /// <summary>
        /// Receives validation results from the view model. Each change runs
        /// OnSettingsInvalidValuePropertyChanged, which moves focus to the offending field.
        /// </summary>
        public SettingsInvalidValue SettingsInvalidValue
        {
            get => (SettingsInvalidValue)GetValue(SettingsInvalidValueProperty);
            set => SetValue(SettingsInvalidValueProperty, value);
        }

        /// <summary>
        /// Default constructor that doesn't open eet tab and resolves eet certificate validity
        /// </summary>
        public SettingsPage()
            : this(openEetTab: false, resolveEetCertificateValidity: true)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="openEetTab">Open Eet settings tab on navigation</param>
        /// <param name="resolveEetCertificateValidity">Resolve Eet certificate validity on navigation</param>
        public SettingsPage(bool openEetTab, bool resolveEetCertificateValidity)
        {
            // Must run first, because it creates the named controls that the subscriptions,
            // bindings and tab lookups below use.
            InitializeComponent();

            // The view model gets a navigation service tied to this page and the flag that says
            // whether to check certificate validity. It is set before the bindings below so that
            // they resolve against it.
            this.BindingContext = new SettingsPageViewModel(
                ((App)App.Current).GetNavigationService(this),
                resolveEetCertificateValidity);

            SizeChanged += OnPageSizeChanged;

            BackupDirEntry.TextChanged += OnBackupDirEntryTextChanged;

            // ClearInstance removes these handlers again, so any subscription added here needs a
            // matching removal there.
            CashRegisterIdEntry.TextChanged += HandleCashRegisterIdTextChanged;
            EetBusinessPremisesIdEntry.TextChanged += HandleEetBusinessPremisesIdChanged;

            // With OneWayToSource the page pushes its computed flag into the view model property
            // of the same name, and the view model never overwrites the page value.
            this.SetBinding(
                IsCashRegisterIdValidProperty,
                new Binding("IsCashRegisterIdValid", BindingMode.OneWayToSource)
            );
            this.SetBinding(
                IsEetBusinessPremisesIdValidProperty,
                new Binding("IsEetBusinessPremisesIdValid", BindingMode.OneWayToSource)
            );
            // These two bindings run the other way, from view model to page, and a new
            // SettingsInvalidValue triggers the focus handler.
            this.SetBinding(EetCertificateInfoProperty, new Binding("EetCertificateInfo", BindingMode.OneWay));
            this.SetBinding(SettingsInvalidValueProperty, new Binding("SettingsInvalidValue", BindingMode.OneWay));

            // With this sync type the backup and security tabs are removed. Tabs are found by
            // comparing their titles with the localized strings, so a tab whose title differs is
            // left in place.
            if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
            {
                Page pageToRemove =
                    Children.FirstOrDefault(i => i.Title == Strings.Backup);

                if (pageToRemove != null)
                {
                    Children.Remove(pageToRemove);
                }

                Page pageToRemove2 =
                    Children.FirstOrDefault(i => i.Title == Strings.SettingsSecurity);

                if (pageToRemove2 != null)
                {
                    Children.Remove(pageToRemove2);
                }
            }

            // Runs after the removals, so the EET tab is looked up among the remaining children.
            // If no tab has that title, the default current page stays.
            if (openEetTab)
            {
                Page pageToOpen =
                    Children.FirstOrDefault(i => i.Title == Strings.Eet);

                if (pageToOpen != null)
                {
                    CurrentPage = pageToOpen;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The line break modes are reset each time the page appears, just as after every size
            // change.
            RefreshLineBreakMode();
        }

        private void OnPageSizeChanged(object sender, EventArgs e)
        {
            // The final orientation is Horizontal. Passing through Vertical makes the property
            // actually change, so the scroll view lays out its content again for the new size,
            // whereas setting Horizontal alone would change nothing when it already holds that
            // value.
            BackupDirScrollView.Orientation = ScrollOrientation.Vertical;
            BackupDirScrollView.Orientation = ScrollOrientation.Horizontal;

            RefreshLineBreakMode();
        }

        private void OnBackupDirEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses the same toggle as the orientation: each option is changed away and back so the
            // entry and its scroll view lay out again for the new text width. The entry ends with
            // Fill and the scroll view with Horizontal.
            BackupDirEntry.HorizontalOptions = LayoutOptions.StartAndExpand;
            BackupDirEntry.HorizontalOptions = LayoutOptions.Fill;

            BackupDirScrollView.Orientation = ScrollOrientation.Vertical;
            BackupDirScrollView.Orientation = ScrollOrientation.Horizontal;
        }

        /// <summary>
        /// Set IsCashRegisterIdValid property based on textbox value
        /// Color of textbox text rewrites depends of the validity of input
        /// </summary>
        private void HandleCashRegisterIdTextChanged(object sender, TextChangedEventArgs e)
        {
            // Checks the new text against RegularExpression. With the 250 ms limit, a match that
            // runs too long throws a RegexMatchTimeoutException instead of blocking. The resulting
            // flag also reaches the view model through the binding.
            IsCashRegisterIdValid = Regex.IsMatch(
                e.NewTextValue,
                RegularExpression,
                RegexOptions.IgnoreCase,
                TimeSpan.FromMilliseconds(250));

            ((Entry)sender).TextColor = IsCashRegisterIdValid ? Color.Black : Color.Red;
        }

        /// <summary>
        /// Set IsEetBusinessPremisesIdValid property based on textbox value and EET mode
        /// </summary>
        private void HandleEetBusinessPremisesIdChanged(object sender, TextChangedEventArgs e)
        {
            int temp;
            // int.TryParse with its default styles accepts surrounding whitespace and a sign. With
            // a certificate chosen, "12" is valid, "0" and "abc" are invalid, and "-5" is valid
            // because only zero is rejected. With no certificate chosen, any text, including empty
            // text, is valid.
            bool validDoubleValue = int.TryParse(e.NewTextValue, out temp);

            IsEetBusinessPremisesIdValid =
                !EetCertificateInfo.IsChosen // If not certificate chosen
                || (EetCertificateInfo.IsChosen && validDoubleValue && temp != 0); // If certificate is chosen and value isn't equal to zero
        }




        #region SettingsInvalidValue property changed event handler

        /// <summary>
        /// Set the focus on the invalid input
        /// </summary>
        private static void OnSettingsInvalidValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The value is a set of bit flags, but the else-if chain handles only the first flag
            // found in the order tested. That order is the EET fields, then the PIN fields, then
            // the server and package password fields, then the document text, then backup, then
            // PIN reset. For example, EetTimeout together with ServerPort opens the EET tab and
            // focuses the timeout entry. A value with none of the tested bits set changes nothing.
            SettingsPage settingsPage = (SettingsPage)bindable;
            SettingsInvalidValue invalidValue = (SettingsInvalidValue)newValue;

            if ((invalidValue & SettingsInvalidValue.EetBusinessPremisesId) == SettingsInvalidValue.EetBusinessPremisesId)
            {
                // The tab is selected before Focus is called, so the entry sits on the page being
                // shown when it is asked to take focus.
                settingsPage.CurrentPage = settingsPage.EetSettingsPage;
                settingsPage.EetBusinessPremisesIdEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.EetCashRegisterId) == SettingsInvalidValue.EetCashRegisterId)
            {
                settingsPage.CurrentPage = settingsPage.EetSettingsPage;
                settingsPage.CashRegisterIdEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.EetTimeout) == SettingsInvalidValue.EetTimeout)
            {
                settingsPage.CurrentPage = settingsPage.EetSettingsPage;
                settingsPage.EetTimeoutEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.PinMatch) == SettingsInvalidValue.PinMatch)
            {
                settingsPage.CurrentPage = settingsPage.SecuritySettingsPage;
                settingsPage.ConfirmPin.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.PinNullOrEmpty) == SettingsInvalidValue.PinNullOrEmpty)
            {
                settingsPage.CurrentPage = settingsPage.SecuritySettingsPage;
                settingsPage.PinEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.ServerPort) == SettingsInvalidValue.ServerPort)
            {
                settingsPage.CurrentPage = settingsPage.SynchronizationSettingsPage;
                settingsPage.ServerPortEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.ServerAddress) == SettingsInvalidValue.ServerAddress)
            {
                settingsPage.CurrentPage = settingsPage.SynchronizationSettingsPage;
                settingsPage.ServerAddressEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.ServerUserName) == SettingsInvalidValue.ServerUserName)
            {
                settingsPage.CurrentPage = settingsPage.SynchronizationSettingsPage;
                settingsPage.ServerUserNameEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.PackagePass) == SettingsInvalidValue.PackagePass)
            {
                settingsPage.CurrentPage = settingsPage.SynchronizationSettingsPage;
                settingsPage.PackagePasswordEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.PackagePassMatch) == SettingsInvalidValue.PackagePassMatch)
            {
                settingsPage.CurrentPage = settingsPage.SynchronizationSettingsPage;
                settingsPage.ConfirmPackagePasswordEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.SaleVoucherItemText) == SettingsInvalidValue.SaleVoucherItemText)
            {
                settingsPage.CurrentPage = settingsPage.DocumentsSettingsPage;
                settingsPage.SaleVoucherItemTextEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.BackupPass) == SettingsInvalidValue.BackupPass)
            {
                settingsPage.CurrentPage = settingsPage.BackupSettingsPage;

                // The tab switches either way, but focus is requested only when the password entry
                // is enabled.
                if (settingsPage.BackupPasswordEntry.IsEnabled)
                {
                    settingsPage.BackupPasswordEntry.Focus();
                }
            }
            else if ((invalidValue & SettingsInvalidValue.BackupPassMatch) == SettingsInvalidValue.BackupPassMatch)
            {
                settingsPage.CurrentPage = settingsPage.BackupSettingsPage;
                settingsPage.ConfirmBackupPasswordEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.BackupToKeep) == SettingsInvalidValue.BackupToKeep)
            {
                settingsPage.CurrentPage = settingsPage.BackupSettingsPage;
                settingsPage.BackupToKeepEntry.Focus();
            }
            else if ((invalidValue & SettingsInvalidValue.PinReset) == SettingsInvalidValue.PinReset)
            {
                // Unlike the other branches, this one also empties both PIN fields before focusing
                // the first, so the PIN is typed again from scratch.
                settingsPage.CurrentPage = settingsPage.SecuritySettingsPage;
                settingsPage.PinEntry.Text = string.Empty;
                settingsPage.ConfirmPin.Text = string.Empty;
                settingsPage.PinEntry.Focus();
            }
        }

        #endregion SettingsInvalidValue property changed event handler




        #region Additional methods

        /// <summary>
        /// Each label is set to NoWrap and then back to WordWrap so that the property really
        /// changes and the label measures its text again at the current width. All four labels end
        /// in WordWrap.
        /// </summary>
        private void RefreshLineBreakMode()
        {
            PackagePasswordSecurityLabel.LineBreakMode = LineBreakMode.NoWrap;
            SendSaleVoucherImmediatelyLabel.LineBreakMode = LineBreakMode.NoWrap;
            DeleteSynchronizedDocumentsLabel.LineBreakMode = LineBreakMode.NoWrap;
            DeleteDocumentsDayLimitLabel.LineBreakMode = LineBreakMode.NoWrap;

            PackagePasswordSecurityLabel.LineBreakMode = LineBreakMode.WordWrap;
            SendSaleVoucherImmediatelyLabel.LineBreakMode = LineBreakMode.WordWrap;
            DeleteSynchronizedDocumentsLabel.LineBreakMode = LineBreakMode.WordWrap;
            DeleteDocumentsDayLimitLabel.LineBreakMode = LineBreakMode.WordWrap;
        }

        /// <summary>
        /// Removes each handler the constructor added and empties the behavior lists of the entries
        /// and the editor, dropping the references between the page, its controls and their
        /// behaviors. Each removal must name the same handler method that was added, or that
        /// handler stays attached.
        /// </summary>
        public void ClearInstance()
        {
            SizeChanged -= OnPageSizeChanged;

            BackupDirEntry.TextChanged -= OnBackupDirEntryTextChanged;

            CashRegisterIdEntry.TextChanged -= HandleCashRegisterIdTextChanged;
            EetBusinessPremisesIdEntry.TextChanged -= HandleEetBusinessPremisesIdChanged;

            ConfirmPackagePasswordEntry.Behaviors.Clear();
            ConfirmPin.Behaviors.Clear();
            ConfirmBackupPasswordEntry.Behaviors.Clear();
            DeleteDocumentsDayLimitEntry.Behaviors.Clear();
            BackupToKeepEntry.Behaviors.Clear();
            SaleVoucherTextEditor.Behaviors.Clear();
            SaleVoucherItemTextEntry.Behaviors.Clear();
            EetBusinessPremisesIdEntry.Behaviors.Clear();
            CashRegisterIdEntry.Behaviors.Clear();
            PackagePasswordEntry.Behaviors.Clear();
            PinEntry.Behaviors.Clear();
            BackupPasswordEntry.Behaviors.Clear();
        }

        /// <summary>
        /// Holds child instances for clearing. It has no initializer, so it stays null until a
        /// caller assigns it.
        /// </summary>
        public List<IClearInstance> ChildClearInstances { get; set; }

        #endregion Additional methods
    }
}
