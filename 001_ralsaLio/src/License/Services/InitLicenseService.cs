/*
 * Turns each licence-check outcome at startup login into an InitLicenceProgramFlowDirective,
 * passed through GetDirective and set on LicenceCheckCompletionSource. Valid and ignored results
 * unlock agendas, turn off record limits and ask for the cash box page. Customer, identification
 * or tax number mismatches fail the login with a formatted message and no dialog. Missing, expired
 * or ICO-invalid licences show a dialog and fail the login. The service saves no check and
 * navigates nowhere itself; the directive tells the caller what to do.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.License.ProgramFlowDirectives;
using ralsaLio.Models;
using ralsaLio.Resources;

namespace ralsaLio.License.Services
{
	public class InitLicenseService : LicenseServiceBase<InitLicenceProgramFlowDirective>
	{
		public InitLicenseService(Company company, Models.Settings settings) : base(company, settings) { }

		protected override async Task ProcessNullLastLicenseCheck()
		{
			// With no previous check, the dialog is shown without a cancel button and login still
			// succeeds.
			await ServerDependentLicenceService.ShowOutdatedLastLicenceCheckDialog(showCancelButton: false);
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: true)));
		}

		protected override Task ProcessAlmostOutdatedLastLicenseCheck(int remainingDays)
		{
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: true, null, true, false)));
			throw new NotImplementedException("Method 'ProcessAlmostOutdatedLastLicenseCheck' should not be called in InitLicenseService.");
		}

		protected override Task ProcessOutdatedLastLicenseCheck()
		{
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: true)));
			throw new NotImplementedException("Method 'ProcessOutdatedLastLicenseCheck' should not be called in InitLicenseService.");
		}

		protected override void ProcessLicenseValid()
		{
			ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
			ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
			// After a valid licence the cash box page opens.
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: true, openCashBoxPage: true)));
		}

		protected override Task ProcessIcoInvalid()
		{
			// Company must not be null here, as it is read directly; blank values are shown as
			// Strings.NotEntered.
			string customerId = !string.IsNullOrEmpty(Company.CustomerId) ? Company.CustomerId : Strings.NotEntered;
			string icoNumber = !string.IsNullOrEmpty(Company.IdentificationNumber) ? Company.IdentificationNumber : Strings.NotEntered;

			// The inner format fills the identification-number label, which becomes the second
			// argument of the mismatch message: with CustomerId empty and number 12345678, the
			// message gets NotEntered and the labelled 12345678.
			var loginErrorMessage = string.Format(Strings.CustomerIdDoesNotMatch, customerId, string.Format(Strings.IdentificationNumberValue, icoNumber));
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false, loginErrorMessage: loginErrorMessage)));
			return Task.CompletedTask;
		}

		protected override Task ProcessDicInvalid()
		{
			string customerId = !string.IsNullOrEmpty(Company.CustomerId) ? Company.CustomerId : Strings.NotEntered;
			string dicNumber = !string.IsNullOrEmpty(Company.TaxIdentificationNumber) ? Company.TaxIdentificationNumber : Strings.NotEntered;

			// Same message as the ICO case, but with the tax identification number label.
			var loginErrorMessage = string.Format(Strings.CustomerIdDoesNotMatch, customerId, string.Format(Strings.TaxIdentificationNumberValue, dicNumber));
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false, loginErrorMessage: loginErrorMessage)));
			return Task.CompletedTask;
		}

		protected override Task ProcessCustomerNotFound()
		{
			// Reports the same message as an ICO mismatch, built in two steps.
			string customerId = Company.CustomerId;
			string icoNumber = Company.IdentificationNumber;

			customerId = !string.IsNullOrEmpty(customerId) ? customerId : Strings.NotEntered;
			icoNumber = !string.IsNullOrEmpty(icoNumber) ? icoNumber : Strings.NotEntered;

			var loginErrorMessage = string.Format(Strings.CustomerIdDoesNotMatch, customerId, string.Format(Strings.IdentificationNumberValue, icoNumber));
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false, loginErrorMessage: loginErrorMessage)));
			return Task.CompletedTask;
		}

		protected override async Task ProcessLicenseNotFound()
		{
			// The dialog is awaited first, so the failed login is reported only after the dialog
			// task completes.
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false)));
		}

		protected override async Task ProcessLicenseExpired()
		{
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false)));
		}

		/// <summary>
		/// A valid licence under an invalid ICO is still refused here.
		/// </summary>
		protected override async Task ProcessIcoInvalidLicenceValid()
		{
			await ServerDependentLicenceService.ShowValidLicenceNotFoundDialog();
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false)));
		}

		protected override void ProcessIgnoredLicenseResult()
		{
			// Ignored results are treated like a valid licence, including opening the cash box
			// page.
			ServerDependentLicenceService.UnlockLicenceProtectedAgendas = true;
			ServerDependentLicenceService.TurnOffRecordCountLimitsCheck = true;
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: true, openCashBoxPage: true)));
		}

		protected override async Task ProcessUnauthenticatedException(UnauthenticatedException ue)
		{
			// The error is shown before the directive is set, so the caller acts only after the
			// message task completes.
			await ue.ShowException();
			// The login form lets the caller handle this apart from an ordinary licence
			// refusal.
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false, showLoginForm: true)));
		}

		protected override async Task ProcessInvalidAppVersion()
		{
			// Base handling runs first; login then fails without any further message.
			await base.ProcessInvalidAppVersion();
			LicenceCheckCompletionSource.SetResult(GetDirective(new InitLicenceProgramFlowDirective(loginSuccessfull: false)));
		}
	}
}
