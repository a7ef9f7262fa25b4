/*
 * Judges a chosen EET certificate's validity window against the local clock and turns an invalid
 * result into a warning dialog. CheckCertificateValidity builds a CheckCertificateValidityResult,
 * which the caller then passes to ResolveCheckCertificateValidityResult. That method shows a
 * dialog only when IsInvalid is set, and it reports whether the user asked to open settings.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Resources;
using ralsaLio.Services;
using Velsara.Eet.Models;
using Xamarin.Forms;

namespace ralsaLio.Eet
{
    static class EetCertificateInfoHelper
    {
        internal static CheckCertificateValidityResult CheckCertificateValidity(CertificateInfo certificateInfo)
        {
            // These defaults mean a null or unchosen certificate comes back as Unknown, with
            // IsInvalid false and no message, so no dialog follows.
            var validityResult = new CheckCertificateValidityResult
            {
                IsInvalid = false,
                ValidityState = CertificateValidityState.Unknown,
                Message = null
            };

            if (certificateInfo != null && certificateInfo.IsChosen)
            {
                var now = DateTime.Now;
                validityResult.ValidityState = CertificateValidityState.Valid;

                // Order matters: expiry is tested first, then a start date in the future, then the
                // 14-day warning, so only one state is reported.
                if (certificateInfo.ValidTo < now)
                {
                    validityResult.IsInvalid = true;
                    validityResult.ValidityState = CertificateValidityState.Expired;
                    validityResult.Message = Strings.EetCertificateValidityExpired;
                }
                else if (certificateInfo.ValidFrom > now)
                {
                    validityResult.IsInvalid = true;
                    validityResult.ValidityState = CertificateValidityState.NotStarted;
                    validityResult.Message = Strings.EetCertificateValidityNotStarted;
                }
                else if (certificateInfo.ValidTo - now < TimeSpan.FromDays(14))
                {
                    // Example: a ValidTo ten days after now gives a span under 14 days, so the
                    // state is AlmostExpired and IsInvalid is also set, which makes the warning
                    // dialog appear.
                    validityResult.IsInvalid = true;
                    validityResult.ValidityState = CertificateValidityState.AlmostExpired;
                    validityResult.Message = string.Format(Strings.EetCertificateValidityWillExpire, certificateInfo.ValidTo.ToString("d. M. yyyy"));
                }
            }

            return validityResult;
        }

        public static async Task<bool> ResolveCheckCertificateValidityResult(CheckCertificateValidityResult validityResult, bool enableRedirectToSettings)
        {
            bool redirectToSettings = false;
            if (validityResult.IsInvalid)
            {
                // The second button is Settings only when redirect is enabled; otherwise null is
                // passed in its place.
                var choice = await DependencyService.Get<IDialogService>().ShowReversedDialog(Strings.Warning, validityResult.Message, Strings.Ok, enableRedirectToSettings ? Strings.Settings : null);
                // A false choice counts as a settings request only when redirect was enabled; in
                // every other case the method returns false.
                if (enableRedirectToSettings && !choice)
                {
                    redirectToSettings = true;
                }
            }
            return redirectToSettings;
        }
    }
}
