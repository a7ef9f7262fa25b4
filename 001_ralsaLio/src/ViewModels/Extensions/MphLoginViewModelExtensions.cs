/*
 * Drives the server login for a view model that implements IMphLoginViewModel. LoginToMph checks
 * the credentials locally, saves the custom API URL settings, clears the HTTP client, logs out any
 * existing session and then logs in. If that login fails and the server asks for two-factor
 * authentication, the view model switches to code entry, and VerifyTwoFactorAuthenticationCode
 * later submits the code. Between the two calls the view model holds the state: LoginToMph stores
 * TwoFactorType, and the second call reads it together with ControlCode. Both network flows run
 * inside ProcessCommunicationWithMPohoda, which manages the busy state and errors, and both end in
 * FinishLogin only on success.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Exceptions;
using ralsaLio.Api.Services;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.Interfaces;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Extensions
{
    public static class MphLoginViewModelExtensions
    {
        /// <summary>
        /// Fails when either field is null or empty, or the password length is outside 6 to 100
        /// inclusive. For example, 5 characters is invalid, 6 is valid and 101 is invalid. No
        /// server call is made for such input.
        /// </summary>
        private static bool AreLoginDataInvalid(this IMphLoginViewModel viewModel)
        {
            var login = viewModel.GetUserName();
            var password = viewModel.GetPassword();
            return string.IsNullOrEmpty(login)
                   || string.IsNullOrEmpty(password)
                   || password.Length < 6
                   || password.Length > 100;
        }

        public static async Task LoginToMph(this IMphLoginViewModel viewModel)
        {
            // InitializeLogin runs before validation, so it runs even when the input is then
            // rejected.
            await viewModel.InitializeLogin();
            if (viewModel.AreLoginDataInvalid())
            {
                // Invalid input gets the same message the user sees for wrong credentials.
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.UserDoesNotExistOrPasswordIsWrong, Strings.Ok);
                return;
            }
            
            await ProcessCommunicationWithMPohoda(viewModel, async () =>
            {
                // The URL settings are saved and the HTTP client is cleared before any
                // authentication call in this lambda runs.
                await ContainerProvider.Resolve<ICustomApiUrlSettingsProvider>().SaveSettings();
                
                ContainerProvider.Resolve<IMphHttpClientProvider>().ClearClient();
                
                // An existing session is ended first, so Login always starts unauthenticated.
                if (await viewModel.AuthenticationService.GetIsAuthenticated())
                {
                    await viewModel.AuthenticationService.Logout();
                }
            
                var mphLoginResponse = await viewModel.AuthenticationService.Login(
                    viewModel.GetUserName(), viewModel.GetPassword());
            
                if (!mphLoginResponse.Successful)
                {
                    if (mphLoginResponse.TwoFactorAuthenticationRequired)
                    {
                        var twoFactorTypeResponse = await viewModel.AuthenticationService.GetTwoFactorTypeLogin();
            
                        // TwoStepResult is true if SendTwoFactorCode or GetTwoFactorTypeLogin (if type is GoogleAuthenticator) succeeds 
                        var twoStepResult = false;
            
                        // TwoStepResultMsg is the received message from SendTwoFactorCode or GetTwoFactorTypeLogin (if type is GoogleAuthenticator)
                        viewModel.TwoStepResultMsg = null;
                        
                        // twoStepResult becomes true in two cases: a phone or email code that was
                        // sent successfully, or GoogleAuthenticator, which needs no sending. Every
                        // other outcome leaves it false and leads to the error dialog.
                        if (twoFactorTypeResponse.Successful)
                        {
                            switch (twoFactorTypeResponse.Result)
                            {
                                case TwoFactorType.PhoneCode:
                                case TwoFactorType.EmailCode:
                                    // The enum name, for example "PhoneCode", is passed as the
                                    // type string.
                                    var codeResponse = await viewModel.AuthenticationService.SendTwoFactorCode(twoFactorTypeResponse.Result.ToString());
                                    if (codeResponse.Successful)
                                    {
                                        twoStepResult = true;
                                    }
                                    // The server message is stored whether the send succeeded or
                                    // not. On failure it becomes the dialog text.
                                    viewModel.TwoStepResultMsg = codeResponse.Message;
                                    break;
                                case TwoFactorType.GoogleAuthenticator:
                                    twoStepResult = true;
                                    viewModel.TwoStepResultMsg = twoFactorTypeResponse.Message;
                                    break;
                                // For any other type the message is kept only when it is not
                                // blank, so it can stay null for the dialog.
                                default:
                                    if (!string.IsNullOrWhiteSpace(twoFactorTypeResponse.Message))
                                    {
                                        viewModel.TwoStepResultMsg = twoFactorTypeResponse.Message;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            viewModel.TwoStepResultMsg = twoFactorTypeResponse.Message;
                        }
            
                        // On success the login is not finished yet. The type is kept for
                        // VerifyTwoFactorAuthenticationCode and the page switches to code entry.
                        if (twoStepResult)
                        {
                            viewModel.TwoFactorType = twoFactorTypeResponse.Result;
                            viewModel.SetPageElementsVisibilityForTwoFactorAuthentication();
                        }
                        else
                        {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, viewModel.TwoStepResultMsg, Strings.Ok);
                        }
                    }
                    else
                    {
                        // For failures without two-factor, the raw API message is expanded by the
                        // helper before it is shown.
                        var message = MphSynchronizationHelper.GetExtendedApiError(mphLoginResponse.Message);
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, message, Strings.Ok);
                    }
            
                    // Every unsuccessful login response stops here, without FinishLogin.
                    return;
                }
            
                await viewModel.FinishLogin();
            });
        }
        
        public static async Task VerifyTwoFactorAuthenticationCode(this IMphLoginViewModel viewModel)
        {
            // An empty code is rejected before initialization and before the busy state is set.
            if (string.IsNullOrEmpty(viewModel.ControlCode))
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.EnterControlCode, Strings.Ok);
                return;
            }
            
            await viewModel.InitializeTwoFactorVerification();

            await ProcessCommunicationWithMPohoda(viewModel, async () =>
            {
                // Sends the entered code with the enum name of the type that LoginToMph stored.
                var response = await viewModel.AuthenticationService.VerifyTwoFactorCode(
                    viewModel.ControlCode, 
                    viewModel.TwoFactorType.ToString(),
                    false);
                
                if (!response.Successful)
                {
                    await DependencyService.Get<IDialogService>().ShowDialogAsync(
                        Strings.Error, 
                        response.Message ?? ApiStrings.CannotLogin, 
                        Strings.Ok);
                    return;
                }
                
                await viewModel.FinishLogin();
            });
        }

        /// <summary>
        /// Sets the busy flag and message around the task. CompanyNotAvailableException is
        /// swallowed with no dialog, and any other exception shows the generic login error. The
        /// finally block clears the busy state even when an exception was thrown.
        /// </summary>
        private static async Task ProcessCommunicationWithMPohoda(IMphLoginViewModel viewModel,
            Func<Task> communicationTask)
        {
            viewModel.IsBusy = true;
            viewModel.BusyMessage = Strings.InitializingSynchronizationWithMPohoda;
            try
            {
                await communicationTask();
            }
            catch (CompanyNotAvailableException)
            {
            }
            catch (Exception)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CannotLogin, Strings.Ok);
            }
            finally
            {
                viewModel.IsBusy = false;
                viewModel.BusyMessage = string.Empty;
            }
        }
    }
}
