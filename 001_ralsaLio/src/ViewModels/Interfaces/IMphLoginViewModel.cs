/*
 * Login view model contract: busy state, an authentication service, two-factor type, result
 * message and control code, credential getters, asynchronous steps to start login, start
 * two-factor verification and finish, and a visibility update for two-factor pages.
 */
using ralsaLio.Api;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Interfaces
{
    public interface IMphLoginViewModel
    {
        bool IsBusy { get; set; }
        string BusyMessage { get; set; }

        IApiAuthenticationService AuthenticationService { get; }

        string TwoStepResultMsg { get; set; }

        TwoFactorType TwoFactorType { get; set; }

        string ControlCode { get; }

        Task InitializeLogin();

        Task InitializeTwoFactorVerification();

        string GetUserName();

        string GetPassword();

        void SetPageElementsVisibilityForTwoFactorAuthentication();

        Task FinishLogin();
    }
}
