using System;
using System.Threading.Tasks;
using ralsaLio.Resources;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.Services.Browser
{
    [Utils.Attributes.IocRegisterIncludingInterfacesAsSingleton]
    public class BrowserService : IBrowserService
    {
        private IDialogService dialogService;

        private IDialogService DialogService =>
            dialogService ?? (dialogService = DependencyService.Resolve<IDialogService>(DependencyFetchTarget.GlobalInstance));

        public async Task TryOpenBrowser(string url)
        {
            // A null, empty or whitespace URL does nothing and shows no dialog.
            if (!url.IsNullOrWhiteSpace())
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = $"http://{url}";
                }

                if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    await DialogService.ShowDialogAsync(Strings.Error, Strings.ErrorUriNotWellFormed, Strings.Ok);
                    return;
                }

                try
                {
                    var options = new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        PreferredToolbarColor = System.Drawing.Color.Orange,
                        PreferredControlColor = System.Drawing.Color.White,
                        TitleMode = BrowserTitleMode.Show
                    };

                    async Task OpenUrl()
                    {
                        await Xamarin.Essentials.Browser.OpenAsync(url, options);
                    }

                    // The launch runs on the main thread; anything it throws is caught below,
                    // logged, and reported in a dialog.
                    await MainThread.InvokeOnMainThreadAsync(OpenUrl);
                }
                catch (Exception e)
                {
                    ExceptionService.LogException(e);
                    await DialogService.ShowDialogAsync(Strings.Error, Strings.ErrorBrowserOpenFailed, Strings.Ok);
                }
            }
        }
    }
}
