/*
 * Checks and re-establishes the user's session with the MPH server, and stores the signed-in
 * user's rights in application properties. Every call goes through the inherited SendRequest. Most
 * methods attach a CustomExceptionHandler that raises a local flag and fills a response object, so
 * server errors come back as Successful = false with a message instead of as exceptions.
 * ResolveAuthentication chains GetIsAuthenticated and Login, retries once with the stored sync
 * credentials, and opens the login page when both fail. GetTwoFactorTypeLogin, SendTwoFactorCode
 * and VerifyTwoFactorCode each send one request and report errors in the same flagged way.
 */
using ralsaLio.Api.Extensions;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.Account;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.AppProperties;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Newtonsoft.Json;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// Keeps no state of its own beyond what the base caches, so each method builds its own request
    /// DTO and response object per call.
    /// </summary>
    public class ApiAuthenticationService : ApiServiceBase, IApiAuthenticationService
    {
        public async Task<bool> GetIsAuthenticated(CancellationToken cancellationToken = default)
        {
            Guid accountId = default;
            // No custom handler is attached here, so any error the base does not handle itself
            // propagates to the caller.
            var response = await SendRequest((IReturn<string>)new GetIsAuthenticatedRequestDto(), cancellationToken).ConfigureAwait(false);
            if (response != null)
            {
                // The server returns the account id as a quoted JSON string, and the quotes are
                // trimmed before parsing. A null response, or text that is not a Guid, leaves
                // accountId at Guid.Empty, which counts as not authenticated.
                Guid.TryParse(response.Trim(new char[] { '\"' }), out accountId);
            }

            bool isAuthenticated = accountId != Guid.Empty;
            if (!isAuthenticated)
            {
                // The stored auth cookie on the shared client provider is cleared whenever the
                // check fails, including when the response is null.
                ContainerProvider.Resolve<IMphHttpClientProvider>().AuthCookie = null;
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Udělá login na MPH.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LoginMphResponse> Login(string userName, string password, CancellationToken cancellationToken = default)
        {
            // Starts as a failure. Successful becomes true only if the send raises no exception,
            // or in the already-logged-in case below.
            LoginMphResponse resp = new LoginMphResponse()
            {
                Successful = false
            };

            // Set by the handler, which runs inside the base's catch block, and read after the
            // await to tell a success from a handled failure.
            bool exceptionOccurs = false;
            UserLoginRequestDto userLoginRequestDto = new UserLoginRequestDto()
            {
                UserName = userName,
                Password = password,
                CustomExceptionHandler = exception =>
                {
                    exceptionOccurs = true;

                    if (exception is WebServiceException webServiceException)
                    {
                        // For a 400, the MPH message is passed on as it is. The wrong-credentials
                        // text is also turned into a flag, which lets ResolveAuthentication show
                        // it without extending it.
                        if (webServiceException.StatusCode == 400)
                        {
                            MphException mphException = ((WebServiceException)exception).GetMphException();
                            resp.Message = mphException?.Message;

                            if (resp.Message == ApiStrings.UserDoesNotExistOrPasswordIsWrong)
                            {
                                resp.UserDoesNotExistOrPasswordIsWrong = true;
                            }
                        }
                        else if (webServiceException.StatusCode == 409)
                        {
                            // The base strips surrounding quotes from ResponseBody before this
                            // handler runs, so the body can be compared with the plain text.
                            if (webServiceException.ResponseBody == ApiStrings.TwoFactorAuthenticationRequired)
                            {
                                resp.TwoFactorAuthenticationRequired = true;
                                resp.Message = Strings.AuthenticationRequiredMessage;
                            }
                            else
                            {
                                MphException mphException = ((WebServiceException)exception).GetMphException();
                                // A 409 whose body carries no MPH error falls back to the
                                // account-not-verified text.
                                resp.Message = mphException == null ? ApiStrings.AccountIsNotVerified : mphException.Message;
                            }

                            // Checked after either 409 branch. An already-logged-in answer counts
                            // as a successful login even though exceptionOccurs is set, because
                            // the later check only ever sets Successful to true.
                            if (resp.Message == ApiStrings.UserAlreadyLoggedIn)
                            {
                                resp.Successful = true;
                            }
                        }
                    }

                    // Any other status, a non-web exception, or a 400 without a readable MPH
                    // message ends here with the generic CannotLogin text.
                    if(string.IsNullOrEmpty(resp.Message))
                    {
                        resp.Message = ApiStrings.CannotLogin;
                    }

                    // Returning true marks the error as handled, so SendRequest returns null
                    // instead of throwing. The string result is not used either way.
                    return true;
                }
            };

            await SendRequest((IReturn<string>)userLoginRequestDto, cancellationToken).ConfigureAwait(false);

            if (!exceptionOccurs)
            {
                resp.Successful = true;
            }

            return resp;
        }

        /// <summary>
        /// Získá TwoFactorType login.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<MphResponse<TwoFactorType>> GetTwoFactorTypeLogin(CancellationToken cancellationToken = default)
        {
            // Returned unchanged after any error: Successful stays false and Result stays Unknown.
            MphResponse<TwoFactorType> twoFactorTypeResponse = new MphResponse<TwoFactorType>()
            {
                Successful = false,
                Result = TwoFactorType.Unknown
            };

            bool exceptionOccurs = false;
            GetTwoFactorTypeRequestDto getTwoFactorTypeRequestDto = new GetTwoFactorTypeRequestDto()
            {
                CustomExceptionHandler = exception =>
                {
                    // Any exception is swallowed and its details are dropped.
                    exceptionOccurs = true;
                    return true;
                }
            };

            AccountTwoFactorTypeDto twoFactorTypeDto = await SendRequest((IReturn<AccountTwoFactorTypeDto>)getTwoFactorTypeRequestDto, cancellationToken).ConfigureAwait(false);

            if (!exceptionOccurs)
            {
                // A numeric Type that TwoFactorType does not define leaves Result at Unknown,
                // while the call still counts as successful.
                if (Enum.IsDefined(typeof(TwoFactorType), twoFactorTypeDto.Type))
                {
                    twoFactorTypeResponse.Result = (TwoFactorType)twoFactorTypeDto.Type;
                }

                twoFactorTypeResponse.Message = twoFactorTypeDto.Message;
                twoFactorTypeResponse.Successful = true;
            }

            return twoFactorTypeResponse;
        }

        /// <summary>
        /// Pošle TwoFactor Code.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<MphResponse<string>> SendTwoFactorCode(string provider, CancellationToken cancellationToken = default)
        {
            // Handled errors leave Successful false and Message null.
            MphResponse<string> sendCodeResponse = new MphResponse<string>()
            {
                Successful = false
            };

            bool exceptionOccurs = false;
            SendTwoFactorCodeRequestDto sendTwoFactorCodeRequestDto = new SendTwoFactorCodeRequestDto()
            {
                Provider = provider,
                CustomExceptionHandler = exception =>
                {
                    exceptionOccurs = true;
                    return true;
                }
            };

            string response = await SendRequest((IReturn<string>)sendTwoFactorCodeRequestDto, cancellationToken).ConfigureAwait(false);

            if (!exceptionOccurs)
            {
                sendCodeResponse.Successful = true;

                // Message is set only when the server's text equals ControlCodeSent, in which case
                // ControlCodeSent2 is shown instead. Any other successful answer leaves Message
                // null.
                if (response == ApiStrings.ControlCodeSent)
                {
                    sendCodeResponse.Message = ApiStrings.ControlCodeSent2;
                }

            }

            return sendCodeResponse;
        }

        /// <summary>
        /// Verifikuje TwoFactor Code.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="provider"></param>
        /// <param name="rememberMe"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<MphResponse<string>> VerifyTwoFactorCode(string code, string provider, bool rememberMe, CancellationToken cancellationToken = default)
        {
            MphResponse<string> verifyCodeResponse = new MphResponse<string>()
            {
                Successful = false
            };

            // The code must be exactly six characters. For example, "12345" or "1234567" stops
            // here with InvalidControlCode, and no request is sent.
            if(code.Length != 6)
            {
                verifyCodeResponse.Message = ApiStrings.InvalidControlCode;
                return verifyCodeResponse;
            }

            bool exceptionOccurs = false;
            VerifyTwoFactorCodeRequestDto verifyTwoFactorCodeRequestDto = new VerifyTwoFactorCodeRequestDto()
            {
                Code = code,
                Provider = provider,
                RememberMe = rememberMe,
                CustomExceptionHandler = exception =>
                {
                    exceptionOccurs = true;

                    if (exception is WebServiceException webServiceException)
                    {
                        MphException mphException = webServiceException.GetMphException();
                        // Uses the MPH message, or CanNotCheckControlCode when the body carries
                        // none. A non-web exception leaves Message null.
                        verifyCodeResponse.Message = mphException == null ? ApiStrings.CanNotCheckControlCode : mphException.Message;
                    }

                    return true;
                }
            };

            await SendRequest((IReturn<string>)verifyTwoFactorCodeRequestDto, cancellationToken).ConfigureAwait(false);

            if (!exceptionOccurs)
            {
                verifyCodeResponse.Successful = true;
            }

            return verifyCodeResponse;
        }

        /// <summary>
        /// Pošle požadavek na získání informací o účtu.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<List<CompanyGridRowDto>> GetAccountCompanyList(CancellationToken cancellationToken = default)
        {
            GetCompanyListRequestDto getCompanyListRequestDto = new GetCompanyListRequestDto();
            // No handler is attached, so errors propagate, apart from those the base handles
            // itself.
            List<CompanyGridRowDto> resp = await SendRequest((IReturn<List<CompanyGridRowDto>>)getCompanyListRequestDto, cancellationToken).ConfigureAwait(false);

            return resp;
        }

        public async Task<UserInfoDto> GetCurrentUser(CancellationToken cancellationToken = default)
        {
            GetCurrentUserRequestDto getCurrentUserRequestDto = new GetCurrentUserRequestDto();
            // A null result makes SaveLoggedUserToApplicationProperty skip all saving.
            UserInfoDto resp = await SendRequest((IReturn<UserInfoDto>)getCurrentUserRequestDto, cancellationToken).ConfigureAwait(false);

            return resp;
        }

        /// <summary>
        /// Logout se serveru.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task Logout(CancellationToken cancellationToken = default)
        {
            UserLogoutRequestDto userLogoutRequestDto = new UserLogoutRequestDto();
            // The returned text is discarded, and errors propagate to the caller.
            await SendRequest((IReturn<string>)userLogoutRequestDto, cancellationToken);
        }

        /// <summary>
        /// Returns whether a session exists after at most one re-login with the sync credentials.
        /// On failure it shows an error dialog and opens the login page before returning false.
        /// </summary>
        public async Task<bool> ResolveAuthentication(SynchronizationInfo synchronizationInfo)
        {
            // Stays empty when the session is valid. Otherwise it is filled from the login
            // response before the dialog uses it.
            string informationMessage = string.Empty;
            bool isAuthenticated = await GetIsAuthenticated();

            if (!isAuthenticated)
            {
                //Pri syncu nemame cookies a zkusime se na Mph jeste jednou prihlasit.
                LoginMphResponse loginResponse = await Login(synchronizationInfo.MphUserName, synchronizationInfo.MphPassword);

                if (!loginResponse.Successful)
                {
                    // Wrong credentials and two-factor demands already carry text meant for the
                    // user. Other failures are expanded through GetExtendedApiError.
                    if (loginResponse.UserDoesNotExistOrPasswordIsWrong || loginResponse.TwoFactorAuthenticationRequired)
                    {
                        informationMessage = loginResponse.Message;    
                    }
                    else
                    {
                        informationMessage = MphSynchronizationHelper.GetExtendedApiError(loginResponse.Message);
                    }
                }
                else
                {
                    isAuthenticated = true;
                }
            }

            if(!isAuthenticated)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, informationMessage, Strings.Ok);
                //Na detailu dokladu je potreba po synchronizaci otevrit login stranku aby se uzivatel mohl znovu prihlasit.
                await App.OpenLoginPage();
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Values that differ from the stored MphCurrent* keys are written to MphNew* keys, and the
        /// current user is then handed to MphUserProvider.
        /// </summary>
        public async Task SaveLoggedUserToApplicationProperty()
        {
            UserInfoDto loggedUserResponse = await GetCurrentUser();
            if (loggedUserResponse != null)
            {
                // Compares the stored ticks of the last rights change with the server's. If
                // ModifiedDateOfRights is null, the lifted comparison long != null is true, so the
                // rights are compared on every call. Equal ticks skip the comparisons.
                if (ApplicationProperty.GetPropertyValue<long>("MphModifiedDateOfRights") != loggedUserResponse.UserCompanyRights.ModifiedDateOfRights?.UtcTicks)
                {
                    // The admin flag is written only to MphNewIsAdmin. MphCurrentIsAdmin is not
                    // changed here.
                    if(ApplicationProperty.GetPropertyValue<bool>("MphCurrentIsAdmin") != loggedUserResponse.IsAdmin)
                    {
                        await ApplicationProperty.SavePropertyValueAsync("MphNewIsAdmin", loggedUserResponse.IsAdmin, true);
                    }

                    if (ApplicationProperty.GetPropertyValue<bool>("MphCurrentHasAccessToDocumentsOfOtherUsers") != loggedUserResponse.UserCompanyRights.HasAccessToDocumentsOfOtherUsers)
                    {
                        // Unlike the admin flag and the warehouse rights, this flag is written to
                        // both the current key and the new key.
                        await ApplicationProperty.SavePropertyValueAsync("MphCurrentHasAccessToDocumentsOfOtherUsers", loggedUserResponse.UserCompanyRights.HasAccessToDocumentsOfOtherUsers, true);
                        await ApplicationProperty.SavePropertyValueAsync("MphNewHasAccessToDocumentsOfOtherUsers", loggedUserResponse.UserCompanyRights.HasAccessToDocumentsOfOtherUsers, true);
                    }

                    List<WarehouseRightDto> mphCurrentWarehouseRights = ApplicationProperty.GetObjectPropertyValue<List<WarehouseRightDto>>("MphCurrentWarehouseRights");
                    // The stored warehouse rights are read back from JSON and compared with
                    // CompareWarehouseRights. If they differ, the server's list is saved as JSON
                    // under MphNewWarehouseRights.
                    if (!loggedUserResponse.UserCompanyRights.CompareWarehouseRights(mphCurrentWarehouseRights))
                    {
                        await ApplicationProperty.SavePropertyValueAsync("MphNewWarehouseRights", JsonConvert.SerializeObject(loggedUserResponse.UserCompanyRights.WarehouseRights), true);
                    }
                }

                // Runs whenever a user was returned, even when the ticks were equal. It stores
                // null when the server gives no date.
                await ApplicationProperty.SavePropertyValueAsync("MphModifiedDateOfRights", loggedUserResponse.UserCompanyRights.ModifiedDateOfRights?.UtcTicks, true);

                await MphUserProvider.SetCurrentUser(loggedUserResponse);
            }
        }
    }
}
