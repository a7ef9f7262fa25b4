/*
 * Supplies the Android side of the application service: ending the process, switching how the
 * window reacts to the soft keyboard, opening the app's store listing, naming the print activity
 * and giving the base class an account store. Opening the store first resolves a package id from
 * the build variant. It then looks for the Play Store among the activities that can handle a
 * market: link and starts it directly, or falls back to the browser service with the web listing
 * URL. Soft input mode changes go through Xamarin.Forms platform configuration on the current
 * Application, followed by a matching status bar change on the main activity.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;

using ralsaLio.Droid.Utils;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.Browser;
using ralsaLio.Utils;

using Plugin.CurrentActivity;

using Velsara.Common.Util;

using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using Application = Xamarin.Forms.Application;
using AppPC = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;
using Platform = Android.App.Application;

namespace ralsaLio.Droid.Services
{
    public class DroidApplicationService : ApplicationServiceBase, IApplicationService
    {
        private const string AccountStorePass = "System.Char[]";

        public void Close()
        {
            // Ends the app's own process at once, not just the current activity.
            Process.KillProcess(Process.MyPid());
        }

        public void SetSoftInputModeResize()
        {
            // The Forms window mode and the status bar setting are changed together; calling only
            // one would leave them out of step.
            SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
            WindowHelper.SetStatusBarResize(MainActivityContainer.MainActivity);
        }

        public void SetSoftInputModePan()
        {
            SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
            WindowHelper.SetStatusBarPan(MainActivityContainer.MainActivity);
        }

        public async Task OpenStore()
        {
            string googlePlayAppId = GetGooglePlayAppId();

            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + googlePlayAppId));
            bool storeFound = false;

            // Flags value 0 lists every activity that can handle the market: intent; the loop
            // below picks the Play Store one so that no other store app is chosen.
            var matches = CrossCurrentActivity.Current.AppContext.PackageManager.QueryIntentActivities(
                intent, 0).ToList();

            foreach (var item in matches)
            {
                if (item.ActivityInfo.ApplicationInfo.PackageName.Equals("com.android.vending"))
                {
                    ComponentName componentName = new ComponentName(
                        item.ActivityInfo.ApplicationInfo.PackageName, item.ActivityInfo.Name);

                    // make sure it doesn't override your own activity list in your app

                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.ResetTaskIfNeeded);
                    intent.AddFlags(ActivityFlags.ClearTop);
                    // Pinning the component sends the intent straight to the Play Store activity
                    // instead of letting the system pick a handler.
                    intent.SetComponent(componentName);
                    CrossCurrentActivity.Current.AppContext.StartActivity(intent);
                    storeFound = true;
                    break;
                }
            }

            // When no Play Store activity was found, the same listing is opened as a web page.
            if (!storeFound)
            {
                await ContainerProvider.Resolve<IBrowserService>().TryOpenBrowser($"https://play.google.com/store/apps/details?id={googlePlayAppId}");
            }
        }

        private string GetGooglePlayAppId()
        {
            ApplicationVersionEnum appVersion = ApplicationVersion.GetVersion();

            // Release and Preview use the running app's package name and Debug a fixed id; any
            // other enum value throws NotImplementedException, which OpenStore does not catch.
            switch (appVersion)
            {
                case ApplicationVersionEnum.Release:
                case ApplicationVersionEnum.Preview:
                    return AppInfo.Instance.PackageName;
                case ApplicationVersionEnum.Debug:
                    return "com.example.ralsalio";
                default:
                    throw new NotImplementedException();
            }
        }

        internal static void SetSoftInputModeAdjust(WindowSoftInputModeAdjust adjust)
        {
            AppPC.UseWindowSoftInputModeAdjust(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(), adjust);
        }

        public void DismissKeyboard()
        {
        }

        public Type GetPrintActivityType()
        {
            return typeof(PrintActivity);
        }

        /// <summary>
        /// A new account store is created on every read, bound to the current activity and opened
        /// with the AccountStorePass constant as its password.
        /// </summary>
        protected override AccountStore AccountStore => AccountStore.Create(CrossCurrentActivity.Current.Activity, AccountStorePass);
    }
}
