/*
 * Checks whether a chosen EET certificate is valid, expired, not yet valid or close to expiry, and
 * turns that result into warning dialogs. The singleton keeps two one-shot flags: one skips the
 * next warning and the other asks for the EET tab page to open. Each flag is cleared when it is
 * read. CheckCertificateValidity produces the result that the two dialog methods take as input.
 */
using System.Threading.Tasks;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Velsara.Eet.Models;
using Xamarin.Forms;

namespace ralsaLio.Eet
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public class EetCertificateValidityService : IEetCertificateValidityService
	{
		private bool IsInvalidCertificateWarningDisabled { get; set; }
		private bool IsEetTabPageOpeningRequested { get; set; }

		public CheckCertificateValidityResult CheckCertificateValidity(CertificateInfo certificateInfo)
		{
			var resultInfo = new CheckCertificateValidityResult
			{
				IsInvalid = false,
				ValidityState = CertificateValidityState.Unknown,
				Message = null
			};

			// A missing or unchosen certificate stays Unknown and is not invalid, so neither
			// dialog method shows anything for it.
			if (certificateInfo == null || !certificateInfo.IsChosen)
			{
				return resultInfo;
			}

			var now = System.DateTime.Now;
			resultInfo.ValidityState = CertificateValidityState.Valid;

			// Expiry is checked before the start date, so a certificate that fails both checks is
			// reported as Expired.
			if (certificateInfo.ValidTo < now)
			{
				resultInfo.IsInvalid = true;
				resultInfo.ValidityState = CertificateValidityState.Expired;
				resultInfo.Message = Strings.EetCertificateValidityExpired;
			}
			else if (certificateInfo.ValidFrom > now)
			{
				resultInfo.IsInvalid = true;
				resultInfo.ValidityState = CertificateValidityState.NotStarted;
				resultInfo.Message = Strings.EetCertificateValidityNotStarted;
			}
			else if (certificateInfo.ValidTo - now < System.TimeSpan.FromDays(14))
			{
				// A certificate is flagged when less than 14 days remain, so one expiring in 10
				// days is AlmostExpired. Its date appears in day. month. year form.
				resultInfo.IsInvalid = true;
				resultInfo.ValidityState = CertificateValidityState.AlmostExpired;
				resultInfo.Message = string.Format(Strings.EetCertificateValidityWillExpire, certificateInfo.ValidTo.ToString("d. M. yyyy"));
			}

			return resultInfo;
		}

		public void DisableInvalidCertificateWarning()
		{
			IsInvalidCertificateWarningDisabled = true;
		}

		public void RequestEetTabPageOpening()
		{
			IsEetTabPageOpeningRequested = true;
		}

		bool IEetCertificateValidityService.IsEetTabPageOpeningRequested()
		{
			// Reading the flag resets it, so only the first check after RequestEetTabPageOpening
			// returns true.
			if (IsEetTabPageOpeningRequested)
			{
				IsEetTabPageOpeningRequested = false;
				return true;
			}

			return false;
		}

		public async Task<bool> ResolveCheckCertificateValidityResultOnAppStart(CheckCertificateValidityResult validityResult)
		{
			bool redirectToSettings = false;
			// Settings are offered only when company settings allow changing the EET secured data.
			// Missing settings count as not allowed.
			bool isRedirectToSettingsEnabled = CompanyCacheProvider.Settings?.ChangeEetSecured ?? false;

			if (validityResult.IsInvalid)
			{
				bool showInvalidSecuredDataPageDirectlyDisabled = await DependencyService.Get<IDialogService>().ShowReversedDialog(Strings.Warning, validityResult.Message, Strings.Ok, isRedirectToSettingsEnabled ? Strings.Settings : null);
				// A redirect happens only when the Settings button was offered and the dialog
				// returned false.
				if (isRedirectToSettingsEnabled && !showInvalidSecuredDataPageDirectlyDisabled)
				{
					redirectToSettings = true;
				}
			}

			return redirectToSettings;
		}

		public async Task ShowWarningIfCertificateIsInvalid(CheckCertificateValidityResult validityResult)
		{
			// The disabled warning skips exactly one call, and the flag is then reset.
			if (IsInvalidCertificateWarningDisabled)
			{
				IsInvalidCertificateWarningDisabled = false;
				return;
			}

			if (validityResult.IsInvalid)
			{
				await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, validityResult.Message, Strings.Ok, null);
			}
		}
	}
}
