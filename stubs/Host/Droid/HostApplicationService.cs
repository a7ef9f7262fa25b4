// Stands in for 002's DroidApplicationService: closing the app ends the host's session, the window
// modes are set on the Forms application as on the phone, the store opens in the browser.
using System;
using System.Threading.Tasks;
using Host.Platform;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.Browser;
using ralsaLio.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;
using AppPC = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application;

namespace Host.Droid
{
    public class HostApplicationService : ApplicationServiceBase, IApplicationService
    {
        public void Close()
        {
            HeadlessPlatform.Services.QuitApplication();
        }

        public void SetSoftInputModeResize()
        {
            SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        public void SetSoftInputModePan()
        {
            SetSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }

        /// <summary>
        /// No store app here: the store's web page, as the phone does without one.
        /// </summary>
        public async Task OpenStore()
        {
            await ContainerProvider.Resolve<IBrowserService>().TryOpenBrowser($"https://play.google.com/store/apps/details?id={AppInfo.Instance.PackageName}");
        }

        /// <summary>
        /// No keyboard on screen here.
        /// </summary>
        public void DismissKeyboard()
        {
        }

        /// <summary>
        /// The phone's print activity has no counterpart here.
        /// </summary>
        public Type GetPrintActivityType()
        {
            return null;
        }

        internal static void SetSoftInputModeAdjust(WindowSoftInputModeAdjust adjust)
        {
            AppPC.UseWindowSoftInputModeAdjust(Application.Current.On<Android>(), adjust);
        }
    }
}
