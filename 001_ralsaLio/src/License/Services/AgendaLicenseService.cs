/*
 * Handles each outcome of a licence check while an agenda is open. Every handler completes
 * LicenceCheckCompletionSource with an AgendaLicenceProgramFlowDirective. Valid and ignored
 * results also set the unlock and record-limit flags on ServerDependentLicenceService. Refusals
 * show a dialog and then navigate to BackupPage. Valid results and server refusals are recorded
 * through SaveLicenseCheck against the company database.
 */
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Database;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Navigation;
using Prism.Navigation;
using Xamarin.Essentials;

namespace ralsaLio.License.Services
{
	public class AgendaLicenseService : LicenseServiceBase<AgendaLicenceProgramFlowDirective>
	{
		/// <summary>
		/// Used only by ExitAgenda to leave the current page.
		/// </summary>
		private INavigationService NavigationService { get; }

		public AgendaLicenseService(Company company, Models.Settings settings, INavigationService navigationService) : base(company, settings)
		{
			NavigationService = navigationService;
		}

		protected override async Task ProcessNullLastLicenseCheck()
		{
			await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(showCancelButton: false);
			// The directive is set before navigating, so whoever awaits the check does not wait
			// for the page change.
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessAlmostOutdatedLastLicenseCheck(int remainingDays)
		{
			// Access stays unlocked while the last check is close to going out of date; the
			// remaining days are only shown in a notification, and nothing is saved.
			ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
			ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
			ServerDependentLicenceService.ShowAlmostOutdatedLastLicenceCheckNotification(remainingDays);

			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: true));
		}

		protected override async Task ProcessOutdatedLastLicenseCheck()
		{
			await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(showCancelButton: false);
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: true));

			await ExitAgenda();
		}

		protected override void ProcessLicenseValid()
		{
			ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
			ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
			// Only this success path and the refusal paths below save the check; the
			// almost-outdated and ignored results do not.
			SaveLicenseCheck();

			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: true));
		}

		protected override async Task ProcessIcoInvalid()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessDicInvalid()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.SetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessCustomerNotFound()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessLicenseNotFound()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessLicenseExpired()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override async Task ProcessIcoInvalidLicenceValid()
		{
			SaveLicenseCheck();
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await ExitAgenda();
		}

		protected override void ProcessIgnoredLicenseResult()
		{
			ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
			ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
			// Ignored results unlock like a valid licence but record nothing.
			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: true));
		}

		protected override async Task ProcessUnauthenticatedException(UnauthenticatedException ue)
		{
			// After the error is shown, the check completes with exitApp false and the login page
			// opens instead of BackupPage.
			await ue.ShowException();

			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));

			await App.OpenLoginPage();
		}

		protected override async Task ProcessInvalidAppVersion()
		{
			// The base handling runs first; the directive is set only after it finishes.
			await base.ProcessInvalidAppVersion();

			LicenceCheckCompletionSource.TrySetResult(new AgendaLicenceProgramFlowDirective(exitApp: false));
		}

		private async Task ExitAgenda()
		{
			// Navigation is marshalled to the main thread, where page changes run; the relative
			// URI ../BackupPage moves away from the current page to BackupPage.
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await NavigationService.NavigateToAsync("../BackupPage", null, null, true);
			});
		}

		private void SaveLicenseCheck()
		{
			// Records the check for Company, using the shared company-database connection from the
			// container.
			SaveLicenseCheck(Company, ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().GetConnection());
		}
	}
}
