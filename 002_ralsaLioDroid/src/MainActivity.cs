/*
 * Hosts the Xamarin.Forms app on Android and bridges Android callbacks to the shared code.
 * OnCreate initializes the platform libraries, registers USB broadcast receivers and the
 * dependency container, then loads App; once App reports initialization, the barcode receiver is
 * registered. File, directory and certificate requests are started elsewhere, answered in
 * OnActivityResult by request code, and handed back through the matching TaskCompletionSource. New
 * intents, USB printer changes, barcode keystrokes and back presses are turned into EventSystem
 * publications or navigation decisions, and the current instance is exposed through
 * MainActivityContainer from OnCreate until OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Hardware.Usb;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ralsaLio.Droid.BroadcastReceivers;
using ralsaLio.Droid.Services;
using ralsaLio.Droid.Utils;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.Interfaces;
using Prism;
using Prism.Ioc;
using Velsara.Common.Droid;
using Velsara.Eet.Droid;
using Velsara.Print;
using Velsara.Print.Droid;
using Velsara.Print.Droid.BroadcastReceivers;
using Velsara.Print.Droid.Utils;
using Velsara.Print.Models;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Android.Print;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ZXing.Net.Mobile.Android;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace ralsaLio.Droid
{
    /// <summary>
    /// SingleTop means an intent aimed at a running instance arrives in OnNewIntent instead of
    /// creating a new activity, and the listed configuration changes do not recreate it.
    /// </summary>
    [Activity(Label = "ralsaLio", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        #region Data members
        /// <summary>
        /// Kept in a field so the delegate given to WeakRefEventAggregator.AddHandler stays
        /// referenced by the activity for as long as the activity lives.
        /// </summary>
        private Action<object, EventArgs> onAppInitializedAction;

        private const int SelectFileRequest = 101;
        private const int SelectDirRequest = 102;

        /// <summary>
        /// Each of these is replaced on every new request and completed from OnActivityResult;
        /// awaiting callers resume only when the matching result arrives.
        /// </summary>
        private TaskCompletionSource<Tuple<string, string>> SelectFileTaskCompletionSource { get; set; }
        private TaskCompletionSource<string> SelectDirectoryTaskCompletionSource { get; set; }
        private TaskCompletionSource<bool> InstallCertificateTaskCompletionSource { get; set; }

        #region Usb
        /// <summary>
        /// Static, so one instance of each receiver is shared by every MainActivity instance in the
        /// process and is reused when a new activity registers it again.
        /// </summary>
        private static UsbAttachedReceiver UsbAttachedReceiver { get; set; }
        private static UsbDetachedReceiver UsbDetachedReceiver { get; set; }
        private static PermissionReceiver PermissionReceiver { get; set; }
        #endregion

        #region Barcode
        /// <summary>
        /// Keystrokes collected while no EditText has focus; it starts as null and is reset to
        /// empty after each Enter.
        /// </summary>
        private string barcodeInput;
        private static BarcodeReceiver BarcodeReceiver { get; set; }
        #endregion
        #endregion

        #region Lifecycle
        protected override void OnCreate(Bundle bundle)
        {
            // Published before any other setup and cleared in OnDestroy.
            MainActivityContainer.MainActivity = this;

            // These layout resources take effect only when set before base.OnCreate.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);

            this.RegisterBroadcastReceivers();
            DroidPrintHelper.FindUsbPrinters(this, PermissionReceiver, true);
            // Whatever URI launched the activity, possibly null, is stored as the start package.
            DroidPackageService.StartPackageUri = Intent.DataString;

            Xamarin.Forms.Forms.SetFlags("UseLegacyRenderers");
            Xamarin.Forms.Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // Runs before the app is built, so its registrations are in place during App
            // construction.
            this.InitializeIoc();
            // The AppInitialized handler goes on before LoadApplication, so it is in place by the
            // time the app starts.
            this.onAppInitializedAction = this.OnAppInitialized;
            App app = new App(new AndroidPlatformInitializer());
            app.AppInitialized += WeakRefEventAggregator.AddHandler<EventHandler>(app, this.onAppInitializedAction);
            this.LoadApplication(app);

            DroidApplicationService.SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            WindowHelper.SetStatusBarResize(this);

            // Reflection sets the static Color.Accent to transparent; the null-conditional skips
            // this if no such public static property exists.
            typeof(Xamarin.Forms.Color).GetProperty("Accent", BindingFlags.Static | BindingFlags.Public)?.SetValue(null, Xamarin.Forms.Color.Transparent);
            this.Window.DecorView.SetBackgroundColor(Xamarin.Forms.Color.White.ToAndroid());
        }

        private void InitializeIoc()
        {
            MkCoreInitializationBase coreInitialization = new MkCoreInitialization();
            coreInitialization.Initialize();
            AlredorCommonDroidInitialization.RegisterTypesToDependencyInjectionContainer();
            AlredorEetDroidInitialization.RegisterTypesToDependencyInjectionContainer(ApplicationContext);
            AlredorPrintDroidInitialization.RegisterTypesToDependencyInjectionContainer();

        }
    #endregion

    #region Event overrides
        protected override void OnDestroy()
        {
            MainActivityContainer.MainActivity = null;
            base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == SelectFileRequest)
            {
                string filePath = string.Empty;
                string fileName = string.Empty;

                if (resultCode == Result.Ok)
                {
                    // If the cursor yields no display name, fileName stays as the last path
                    // segment of the URI string.
                    filePath = data.DataString;
                    fileName = Path.GetFileName(filePath);

                    using (ICursor cursor = ContentResolver.Query(data.Data, null, null, null, null))
                    {
                        if (cursor != null && cursor.Count > 0)
                        {
                            int nameIndex = cursor.GetColumnIndex(IOpenableColumns.DisplayName);
                            if (nameIndex > -1)
                            {
                                cursor.MoveToFirst();
                                fileName = cursor.GetString(nameIndex);
                            }
                        }
                    }
                }

                // Without a pending SelectFileAsync call, the chosen file is treated as the start
                // package and announced. A cancelled pick here passes empty strings on.
                if (this.SelectFileTaskCompletionSource != null)
                {
                    this.SelectFileTaskCompletionSource.SetResult(new Tuple<string, string>(filePath, fileName));
                }
                else
                {
                    DroidPackageService.StartPackageUri = filePath;
                    EventSystem.Publish<StartPackageUriSetEvent, string>(DroidPackageService.StartPackageUri);
                }
            }
            else if (requestCode == SelectDirRequest)
            {
                string dirPath = null;
                if (resultCode == Result.Ok)
                {
                    // Persisted read and write access lets the tree URI be used after this
                    // activity or process ends.
                    ContentResolver.TakePersistableUriPermission(data.Data, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    dirPath = data.DataString;
                }

                // A cancelled pick completes the waiting task with null.
                SelectDirectoryTaskCompletionSource?.TrySetResult(dirPath);
            }
            else if (requestCode == 200)
            {
                // Completes the certificate-install task with true only when the result is Ok.
                this.InstallCertificateTaskCompletionSource?.TrySetResult(resultCode == Result.Ok);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Only an intent flagged StartPackageUriSet with a non-blank URI replaces the start
            // package; otherwise the intent is checked for an attached USB device that can print.
            if (intent.GetBooleanExtra("StartPackageUriSet", false) && !string.IsNullOrWhiteSpace(intent.DataString))
            {
                DroidPackageService.StartPackageUri = intent.DataString;
                EventSystem.Publish<StartPackageUriSetEvent, string>(DroidPackageService.StartPackageUri);
            }
            else
            {
                if (intent.GetParcelableExtra("UsbPrinterAttached") is UsbDevice device && device.CanDevicePrint())
                {
                    EventSystem.Publish<UsbPrinterAttachedEvent, PrinterInfo>(device.GetUsbPrinterInfo());
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Each result is passed to both permission handlers and then to the base class.
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Keys typed into a text field are left alone and never join barcodeInput.
            if (this.CurrentFocus is EditText)
            {
                return base.OnKeyDown(keyCode, e);
            }

            if (e.KeyCode == Keycode.Enter)
            {
                // Enter publishes everything collected since the last Enter; if nothing came
                // before it, the published value is null or empty.
                EventSystem.Publish<BarcodeScannerDataListenerEvent, string>(this.barcodeInput);
                this.barcodeInput = string.Empty;
            }
            else
            {
                this.barcodeInput += e.KeyEventToString();
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// async void because Android calls this override without awaiting; the close dialog is
        /// awaited inside it.
        /// </summary>
        public override async void OnBackPressed()
        {
            // Only a NavigationPage detail of a MasterDetailPage is inspected; with any other main
            // page the stack count becomes 0 and the close prompt is shown.
            NavigationPage navigationPage = ((Xamarin.Forms.Application.Current.MainPage as MasterDetailPage)?.Detail as NavigationPage);
            int navigationStackCount = navigationPage?.Navigation.NavigationStack.Count ?? 0;

            IBusyFlagSupport busyBindingContext = navigationPage?.CurrentPage?.BindingContext as IBusyFlagSupport;
            // A busy form swallows the back press entirely.
            if (busyBindingContext != null && busyBindingContext.IsFormBusy)
            {
                return;
            }

            IDirtyFlagSupport dirtyFlagSupport = navigationPage?.CurrentPage?.BindingContext as IDirtyFlagSupport;
            // A dirty form gets the back press itself and the activity does nothing further.
            if (dirtyFlagSupport != null && dirtyFlagSupport.IsFormDirty)
            {
                dirtyFlagSupport.OnBackButtonPressed();
                return;
            }

            // At the root page, or with no navigation page, back asks before closing the app
            // instead of leaving the activity.
            if (navigationStackCount <= 1)
            {
                bool close = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.CloseApplication, Strings.CloseApplicationQuestion, Strings.Yes, Strings.No);

                if (close)
                {
                    DependencyService.Get<IApplicationService>().Close();
                }

                return;
            }

            base.OnBackPressed();
        }

        private void OnAppInitialized(object sender, EventArgs e)
        {
            // Registered now and again on every ScannerBroadcastChanged event, so the receiver
            // always listens for the action current at that moment.
            this.RegisterBarcodeReceiver();
            EventSystem.Subscribe<ScannerBroadcastChanged>(this.RegisterBarcodeReceiver);
        }
        #endregion

        #region Public methods
        public async Task<Tuple<string, string>> SelectFileAsync()
        {
            // A new source per call; OnActivityResult completes it with the URI string and the
            // display name.
            this.SelectFileTaskCompletionSource = new TaskCompletionSource<Tuple<string, string>>();
            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);
            this.StartActivityForResult(intent, SelectFileRequest);

            return await this.SelectFileTaskCompletionSource.Task;
        }

        public async Task<string> SelectDirectoryAsync()
        {
            this.SelectDirectoryTaskCompletionSource = new TaskCompletionSource<string>();
            // ACTION_OPEN_DOCUMENT_TREE lets the user pick a directory; its URI gets persistable
            // permission in OnActivityResult.
            Intent intent = new Intent(Intent.ActionOpenDocumentTree);
            this.StartActivityForResult(intent, SelectDirRequest);

            return await this.SelectDirectoryTaskCompletionSource.Task;
        }

        public TaskCompletionSource<bool> GetInstallCertificateTaskCompletionSource()
        {
            // Completes any earlier pending request with false so its awaiter is not left waiting
            // before the source is replaced.
            this.InstallCertificateTaskCompletionSource?.TrySetResult(false);
            this.InstallCertificateTaskCompletionSource = new TaskCompletionSource<bool>();

            return this.InstallCertificateTaskCompletionSource;
        }
        #endregion

        #region Private methods
        private void RegisterBroadcastReceivers()
        {
            // Receivers are set up only on devices that provide a UsbManager.
            if (this.GetSystemService("usb") is UsbManager)
            {
                // Init Receivers
                if (UsbAttachedReceiver == null)
                {
                    UsbAttachedReceiver = new UsbAttachedReceiver(this.OnUsbDeviceAttached);
                }

                if (UsbDetachedReceiver == null)
                {
                    UsbDetachedReceiver = new UsbDetachedReceiver(this.OnUsbDeviceDetached);
                }

                if (PermissionReceiver == null)
                {
                    PermissionReceiver = new PermissionReceiver(this.OnUsbDevicePermissionGranted);
                }

                //Register receiver
                try
                {
                    // Unregistering a receiver that is not registered throws on Android; the
                    // exception is ignored so each receiver ends up registered exactly once,
                    // whether this is the first registration or a repeat from a new activity
                    // instance.
                    this.UnregisterReceiver(UsbAttachedReceiver);
                    this.UnregisterReceiver(UsbDetachedReceiver);
                    this.UnregisterReceiver(PermissionReceiver);
                }
                catch (Exception)
                {
                }

                this.RegisterReceiver(UsbAttachedReceiver, new IntentFilter(UsbManager.ActionUsbDeviceAttached));
                this.RegisterReceiver(UsbDetachedReceiver, new IntentFilter(UsbManager.ActionUsbDeviceDetached));
                // The permission receiver listens on a custom action; the same receiver is passed
                // to DroidPrintHelper.FindUsbPrinters in OnCreate.
                this.RegisterReceiver(PermissionReceiver, new IntentFilter("cz.velsara.USB_PERMISSION"));
            }
        }

        /// <summary>
        /// Same unregister-then-register pattern as the USB receivers, so repeated calls never
        /// leave two registrations.
        /// </summary>
        private void RegisterBarcodeReceiver()
        {
            if (BarcodeReceiver == null)
            {
                BarcodeReceiver = new BarcodeReceiver();
            }

            try
            {
                this.UnregisterReceiver(BarcodeReceiver);
            }
            catch (Exception)
            {
            }

            this.RegisterReceiver(BarcodeReceiver, new IntentFilter(BarcodeReceiver.BarcodeAction));
        }

        private void OnUsbDevicePermissionGranted(PrinterInfo printerInfo)
        {
            // Handle event
            EventSystem.Publish<UsbPrinterAttachedEvent, PrinterInfo>(printerInfo);
        }

        private void OnUsbDeviceAttached(PrinterInfo printerInfo)
        {
            // Handle event
            EventSystem.Publish<UsbPrinterAttachedEvent, PrinterInfo>(printerInfo);
        }

        private void OnUsbDeviceDetached(PrinterInfo printerInfo)
        {
            // Handle event
            EventSystem.Publish<UsbPrinterDetachedEvent, PrinterInfo>(printerInfo);
        }
        #endregion

    }
}
