/*
 * Builds the initial setup screen's sections in code as vertical stacks, with every value and
 * action bound by property path to the page's view model instead of held in fields. One section
 * gathers server address, port, user name and password. Three others form a login,
 * company-selection and control-code sequence, each shown or hidden by its own view-model flag. No
 * binding names a source, so each resolves against the binding context the stack inherits once
 * placed in the page's tree. Input flows back through two-way bindings and actions go out through
 * bound commands.
 */
using System.Timers;
using ralsaLio.Utils;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitPage : ContentPage, IClearInstance
    {
        /// <summary>
        /// Port, user name and password are bound read-only to IsBusy, so they lock while a
        /// connection attempt runs.
        /// </summary>
        private View CreateServerConnectionSection()
        {
            var serverAddressEntry = new Entry();
            // A dotted path writes into the nested SynchronizationInfo object. The entry refreshes
            // when that object raises change notification for ServerAddress, or when the view
            // model raises it for SynchronizationInfo itself.
            serverAddressEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.ServerAddress", BindingMode.TwoWay);

            // The numeric keyboard only shapes on-screen input and does not validate it. Whatever
            // text is typed is what the binding pushes to ServerPort.
            var serverPortEntry = new Entry { Keyboard = Keyboard.Numeric };
            serverPortEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.ServerPort", BindingMode.TwoWay);
            serverPortEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(InitPageViewModel.IsBusy));

            var serverUserNameEntry = new Entry();
            serverUserNameEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(InitPageViewModel.IsBusy));
            serverUserNameEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.ServerUserName", BindingMode.TwoWay);

            var serverPasswordEntry = new Entry { IsPassword = true };
            serverPasswordEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(InitPageViewModel.IsBusy));
            serverPasswordEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.ServerPassword", BindingMode.TwoWay);

            // The frame and its label share the IsLicenseErrorVisible flag, so the frame's border
            // disappears together with the message.
            var licenseErrorFrame = new Frame();
            licenseErrorFrame.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.IsLicenseErrorVisible));
            var licenseErrorLabel = new Label();
            licenseErrorLabel.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.IsLicenseErrorVisible));
            licenseErrorLabel.SetBinding(Label.TextProperty, nameof(InitPageViewModel.LicenseError));
            licenseErrorFrame.Content = licenseErrorLabel;

            // Buttons get no text here, only commands. A bound command's CanExecute drives the
            // button's enabled state.
            var connectButton = new Button();
            connectButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.ConnectToServerCommand));

            var goBackButton = new Button();
            goBackButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.GoBackCommand));

            return new StackLayout
            {
                Children =
                {
                    serverAddressEntry,
                    serverPortEntry,
                    serverUserNameEntry,
                    serverPasswordEntry,
                    licenseErrorFrame,
                    connectButton,
                    goBackButton
                }
            };
        }

        /// <summary>
        /// The whole stack is shown only while ShowMPohodaSecondPage is true.
        /// </summary>
        private View CreateMPohodaLoginPage()
        {
            var page = new StackLayout();
            page.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.ShowMPohodaSecondPage));

            // The tap recognizer covers the entire stack, so a tap anywhere on it runs the command
            // on the view model's CustomApiUrlHelper.
            var customApiUrlTap = new TapGestureRecognizer();
            customApiUrlTap.SetBinding(TapGestureRecognizer.CommandProperty, "CustomApiUrlHelper.IncrementCounterToShowCustomApiUrlSettingsCommand");
            page.GestureRecognizers.Add(customApiUrlTap);

            var licenseErrorLabel = new Label();
            licenseErrorLabel.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.IsLicenseErrorVisible));
            licenseErrorLabel.SetBinding(Label.TextProperty, nameof(InitPageViewModel.LicenseError));

            var userNameEntry = new Entry();
            userNameEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(InitPageViewModel.IsBusy));
            userNameEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.MphUserName", BindingMode.TwoWay);

            var passwordEntry = new Entry { IsPassword = true };
            passwordEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(InitPageViewModel.IsBusy));
            passwordEntry.SetBinding(Entry.TextProperty, "SynchronizationInfo.MphPassword", BindingMode.TwoWay);

            var goBackButton = new Button();
            goBackButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.GoBackCommand));

            var connectButton = new Button();
            connectButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.ConnectToMPohodaUnitSelectionCommand));

            // Children stack in insertion order, so here back sits above connect, the reverse of
            // the server section.
            page.Children.Add(licenseErrorLabel);
            page.Children.Add(userNameEntry);
            page.Children.Add(passwordEntry);
            page.Children.Add(goBackButton);
            page.Children.Add(connectButton);
            return page;
        }

        /// <summary>
        /// The company list is filled through BindableLayout.ItemsSource from CompanyList.
        /// </summary>
        private View CreateMPohodaUnitSelectionPage()
        {
            var page = new StackLayout();
            page.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.ShowMPohodaThirdPage));

            var companyList = new StackLayout();
            companyList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InitPageViewModel.CompanyList));
            // The selection reaches SelectedMphCompanyId through the radio-button group attached
            // property on this container. It therefore depends on the items rendered inside it
            // being radio buttons that carry values.
            companyList.SetBinding(RadioButtonGroup.SelectedValueProperty, nameof(InitPageViewModel.SelectedMphCompanyId), BindingMode.TwoWay);

            var licenseErrorLabel = new Label();
            licenseErrorLabel.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.IsLicenseErrorVisible));
            licenseErrorLabel.SetBinding(Label.TextProperty, nameof(InitPageViewModel.LicenseError));

            var backButton = new Button();
            // Back is bound to ShowMPohodaCommand rather than GoBackCommand.
            backButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.ShowMPohodaCommand));

            var connectButton = new Button();
            connectButton.SetBinding(Button.CommandProperty, nameof(InitPageViewModel.ConnectToMPohodaCommand));

            page.Children.Add(companyList);
            page.Children.Add(licenseErrorLabel);
            page.Children.Add(backButton);
            page.Children.Add(connectButton);
            return page;
        }

        /// <summary>
        /// No command button is added in this section.
        /// </summary>
        private View CreateMPohodaTwoStepPage()
        {
            var page = new StackLayout();
            page.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.ShowMPohodaFourthPage));

            var resultLabel = new Label();
            resultLabel.SetBinding(Label.TextProperty, nameof(InitPageViewModel.TwoStepResultMsg));

            var controlCodeEntry = new Entry();
            // ControlCode is bound at the view-model root, not under SynchronizationInfo, and
            // reaches the view model only through this two-way binding.
            controlCodeEntry.SetBinding(Entry.TextProperty, nameof(InitPageViewModel.ControlCode), BindingMode.TwoWay);

            var licenseErrorLabel = new Label();
            licenseErrorLabel.SetBinding(IsVisibleProperty, nameof(InitPageViewModel.IsLicenseErrorVisible));

            page.Children.Add(resultLabel);
            page.Children.Add(controlCodeEntry);
            page.Children.Add(licenseErrorLabel);
            return page;
        }
    }
}
