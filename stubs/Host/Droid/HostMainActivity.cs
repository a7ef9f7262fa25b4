// Stands in for 002's MainActivity: starts the app the way its OnCreate does (platform, core
// registrations, the platform's services, the app, its start) and handles the back button the way
// its OnBackPressed does.
using System.Globalization;
using System.IO;
using System.Text;
using Host.Platform;
using ralsaLio;
using ralsaLio.Effects;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.Interfaces;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using Velsara.Eet.Droid;
using Velsara.Print.Droid;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace Host.Droid
{
    public static class HostMainActivity
    {
        /// <summary>
        /// Starts the app on the headless platform (set up by HeadlessPlatform.Init) and teaches the
        /// screen the head's effects and back button. The EET certificates are the PKCS#12 files of
        /// the data folder's "certificates", opened with <paramref name="certificatePassword"/>.
        /// </summary>
        public static App Start(Screen screen, string certificatePassword)
        {
            HeadlessPlatform.Loop.Attach();
            // The phone's runtime knows the code pages (windows-1250, 852) the app reads and writes.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // A Czech phone: numbers, dates and money as the user writes and reads them.
            CultureInfo czech = new CultureInfo("cs-CZ");
            CultureInfo.DefaultThreadCurrentCulture = czech;
            CultureInfo.DefaultThreadCurrentUICulture = czech;
            CultureInfo.CurrentCulture = czech;
            CultureInfo.CurrentUICulture = czech;

            // Before the app: App.CreateContainerExtension already reads the container that this sets
            // up (the phone runs it after LoadApplication).
            MkCoreInitializationBase coreInitialization = new MkCoreInitialization();
            coreInitialization.Initialize();
            // What AlredorCommonDroidInitialization (006, not built) registers.
            AlredorDependencyContainerProvider.Container.RegisterType<IStringEncoder, HostStringEncoder>();
            HostEetCertificateChooser.CertificateFolder = Path.Combine(HeadlessPlatform.DataDir, "certificates");
            AlredorEetDroidInitialization.RegisterTypesToDependencyInjectionContainer(HostEetCertificateChooser.CertificateFolder, certificatePassword);
            AlredorPrintDroidInitialization.RegisterTypesToDependencyInjectionContainer(new HostFileService().PdfPath, HostFonts.Monospace, HostFonts.MonospaceBold);
            RegisterPlatformServices();

            App app = new App(new HostPlatformInitializer());
            // LoadApplication: the app is the current one and starts.
            Application.Current = app;
            HostApplicationService.SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            Color.SetAccent(Color.Transparent);
            app.SendStart();

            // The head's ShortPressEffect runs its command on a click.
            screen.EffectTaps[typeof(ShortPressEffect)] = view =>
            {
                System.Windows.Input.ICommand command = ShortPressEffect.GetCommand(view);
                object parameter = ShortPressEffect.GetCommandParameter(view);
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            };
            // The head's CheckBoxRenderer: a tap flips IsChecked.
            screen.Toggles[typeof(ralsaLio.Controls.CheckBox)] = ralsaLio.Controls.CheckBox.IsCheckedProperty;
            screen.BackPressed = OnBackPressed;
            return app;
        }

        /// <summary>
        /// What 002 registers for Android under the app's interfaces (the phone finds them by their
        /// Dependency registration).
        /// </summary>
        private static void RegisterPlatformServices()
        {
            DependencyService.Register<HostDialogService>();
            DependencyService.Register<HostFileService>();
            DependencyService.Register<HostApplicationService>();
            DependencyService.Register<HostHashService>();
            DependencyService.Register<HostPackageService>();
            DependencyService.Register<HostExportService>();
            DependencyService.Register<HostInternetAvailabilityService>();
            DependencyService.Register<HostXmlService>();
            DependencyService.Register<HostEetCertificateChooser>();
            DependencyService.Register<HostDeviceInfoProvider>();
            DependencyService.Register<HostAppInfoProvider>();
            DependencyService.Register<HostCameraService>();
            DependencyService.Register<HostWrapperHandlersProvider>();
            DependencyService.Register<HostPermissionService>();
            DependencyService.Register<HostPaymentTerminalLogExportService>();
            DependencyService.Register<HostExternalStorageService>();
            DependencyService.Register<HostEffectService>();
            DependencyService.Register<HostBackupService>();
        }

        /// <summary>
        /// MainActivity.OnBackPressed: a busy form ignores back, a form with changes handles it, the
        /// root page asks before closing the app, else the platform goes back.
        /// </summary>
        public static async void OnBackPressed()
        {
            NavigationPage navigationPage = (Application.Current.MainPage as MasterDetailPage)?.Detail as NavigationPage;
            int navigationStackCount = navigationPage?.Navigation.NavigationStack.Count ?? 0;

            if (navigationPage?.CurrentPage?.BindingContext is IBusyFlagSupport busy && busy.IsFormBusy)
            {
                return;
            }

            if (navigationPage?.CurrentPage?.BindingContext is IDirtyFlagSupport dirty && dirty.IsFormDirty)
            {
                dirty.OnBackButtonPressed();
                return;
            }

            if (navigationStackCount <= 1)
            {
                bool close = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.CloseApplication, Strings.CloseApplicationQuestion, Strings.Yes, Strings.No);
                if (close)
                {
                    DependencyService.Get<IApplicationService>().Close();
                }

                return;
            }

            Screen.PlatformBack();
        }
    }
}
