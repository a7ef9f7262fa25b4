/*
 * Asks the user to pick a client certificate alias for an EET configuration. If none comes back on
 * Android 9 or later and the current activity is MainActivity, a dialog offers to install one, and
 * after a successful install the alias request is repeated. The result, which may still be null,
 * is returned to the caller.
 */
using System.Threading.Tasks;
using Android.OS;
using ralsaLio.Droid.Services;
using ralsaLio.Eet;
using ralsaLio.Resources;
using Velsara.Eet.Clients;
using Velsara.Eet.Droid.Security;

namespace ralsaLio.Droid.Eet
{
    public class DroidEetCertificateChooser : IEetCertificateChooser
    {
        public async Task<string> ChooseCertificate(EetConfiguration config)
        {
            AndroidCertificateManager manager = new AndroidCertificateManager();
            string certAlias = await manager.RequestCertificateAccess(config, Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity);

            // Android P is API 28; on older versions a missing alias is returned as null without
            // further prompts.
            if (certAlias == null && Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                var mainActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity as MainActivity;
                if (mainActivity != null)
                {
                    var notifyService = new DroidDialogService();
                    var install = await notifyService.ShowDialogAsync(Strings.Notification, Strings.CertificateNotSelected, Strings.Install, Strings.Cancel);
                    if (install)
                    {
                        var imported = await manager.SelectAndInstallCertificateToSystem(mainActivity, mainActivity.GetInstallCertificateTaskCompletionSource);
                        if (imported)
                        {
                            certAlias = await manager.RequestCertificateAccess(config, mainActivity);
                        }
                    }
                }
            }

            return certAlias;
        }
    }
}
