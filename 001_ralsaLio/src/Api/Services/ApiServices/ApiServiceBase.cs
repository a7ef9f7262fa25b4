/*
 * Provides the shared request pipeline for the MPH API services. Every send goes through
 * HandleRequestException, which logs the failure, handles account-level server errors itself, and
 * then lets a per-request CustomExceptionHandler decide whether the error is swallowed. Requests
 * go through the client of the shared IMphHttpClientProvider, either typed by their ServiceStack
 * return interface or, for wrapper DTOs, with an explicit verb and URL. The entity helpers
 * GetEntities, SaveEntity and DeleteEntity each install their own handler on the DTO before
 * sending, replacing any handler set there earlier.
 */
using ralsaLio.Api.Extensions;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.Interfaces;
using ralsaLio.Api.Models.Requests.PutEntity;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Api.Services.DocumentApiServices;
using ralsaLio.AppProperties;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using ServiceStack;
using ServiceStack.Text;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Api.Services.ApiServices
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class ApiServiceBase
    {
        private IMphHttpClientProvider clientProvider;
        /// <summary>
        /// Resolved from the container on first use and cached for this instance.
        /// </summary>
        private IMphHttpClientProvider ClientProvider => clientProvider ?? (clientProvider = ContainerProvider.Resolve<IMphHttpClientProvider>());

        /// <summary>
        /// Each access asks the provider again, so the client itself is never cached here.
        /// </summary>
        private JsonHttpClient Client => ClientProvider.Client;

        protected async Task SendRequest(IReturnVoid request, CancellationToken cancellationToken = default)
        {
            // A request opts into custom handling by implementing ICustomExceptionHandlerSupport.
            // Otherwise the cast gives null and errors follow only the default path.
            ICustomExceptionHandlerSupport customExceptionHandlerSupport = request as ICustomExceptionHandlerSupport;

            await HandleRequestException<IReturnVoid>(async () =>
            {
                await ((IServiceGateway)Client).SendAsync(request, cancellationToken).ConfigureAwait(false);
                // A void request has no result, so null is returned only to fit the generic
                // helper.
                return null;
            }, customExceptionHandlerSupport).ConfigureAwait(false);
        }

        protected Task<TResult> SendRequest<TResult>(IReturn<TResult> request, CancellationToken cancellationToken = default)
        {
            ICustomExceptionHandlerSupport customExceptionHandlerSupport = request as ICustomExceptionHandlerSupport;

            return HandleRequestException(() =>
            {
                return ((IServiceGateway)Client).SendAsync<TResult>(request, cancellationToken);
            }, customExceptionHandlerSupport);
        }

        /// <summary>
        /// Pošle požadavek danou HTTP metodou na danou url s daným modelem.
        /// </summary>
        /// <param name="httpMethod"></param>
        /// <param name="url"></param>
        /// <param name="request"></param>
        /// <param name="customExceptionHandlerSupport"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected Task<TResult> SendRequest<TResult>(string httpMethod, string url, object request, ICustomExceptionHandlerSupport customExceptionHandlerSupport = null, CancellationToken cancellationToken = default)
        {
            return HandleRequestException<TResult>(
                () =>
                {
                    return Client.SendAsync<TResult>(httpMethod, url, request, cancellationToken);
                }
                , customExceptionHandlerSupport);
        }

        /// <summary>
        /// Returns the response, or default(TResult) when an error was handled. Unhandled errors
        /// are rethrown with their original stack.
        /// </summary>
        private async Task<TResult> HandleRequestException<TResult>(Func<Task<TResult>> request, ICustomExceptionHandlerSupport customExceptionHandlerSupport = null)
        {
            TResult result = default;

            try
            {
                result = await request.Invoke().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Logging happens before any handling, so errors that a handler later swallows are
                // logged too, except WebServiceException, which LogException skips.
                LogException(ex);
                bool requestHandled = false;

                var webException = ex as WebServiceException;
                if (webException != null)
                {
                    MphException mphException = webException.GetMphException();
                    if(mphException != null)
                    {
                        // On a device mismatch, unless the request sets
                        // DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError,
                        // the login page opens and DeviceNotAssignedException replaces the error,
                        // bypassing the custom handler. When the flag is set, the error falls
                        // through to the handler.
                        if (mphException.ExceptionType == ErrorCode.DeviceInstallationGuidIsNotSameAsRalsalioRegisteredDevice)
                        {
                            if (customExceptionHandlerSupport == null || !customExceptionHandlerSupport.DoNotResolveDeviceInstallationGuidIsNotSameAsRalsalioRegisteredDeviceError)
                            {
                                await App.OpenLoginPage();
                                throw new Api.Exceptions.DeviceNotAssignedException();
                            }
                        }
                        else if (mphException.ExceptionType == ErrorCode.CompanyNotFound)
                        {
                            // A missing company always shows a dialog, opens the login page and
                            // throws CompanyNotAvailableException, whatever handler the request
                            // has.
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CompanyWasNotFoundInMph, Strings.Ok);
                            await App.OpenLoginPage();
                            throw new Api.Exceptions.CompanyNotAvailableException();
                        }
                        else if (mphException.Message == "COMPANY_DELETED")
                        {
                            // The deleted-company case is recognized by the message text rather
                            // than by an error code, and ends the same way as a missing company.
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, ApiStrings.CompanyWasDeletedInMph, Strings.Ok);
                            await App.OpenLoginPage();
                            throw new Api.Exceptions.CompanyNotAvailableException();
                        }
                    }
                }

                if (customExceptionHandlerSupport?.CustomExceptionHandler != null)
                {
                    if (ex is WebServiceException webServiceException)
                    {
                        // Surrounding quotes are stripped from the body before the handler sees
                        // it, so handlers can compare it with plain strings.
                        webServiceException.ResponseBody = webServiceException.ResponseBody?.Trim('\"');
                    }

                    // If the handler throws, its exception leaves this method in place of the
                    // original one.
                    requestHandled = customExceptionHandlerSupport.CustomExceptionHandler(ex);
                }

                if (!requestHandled)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Loguje chybu.
        /// </summary>
        /// <param name="e"></param>
        private void LogException(Exception e)
        {
            //Neloguji WebServiceException kvuli chybam 404 atd.
            if (!(e is WebServiceException))
            {
                ExceptionService.LogException(e);
            }
        }

        /// <summary>
        /// Picks the HTTP verb from the marker interface the wrapper implements, checked in the
        /// order GET, POST, PUT, DELETE, so the first match wins. A wrapper with none of these
        /// throws ArgumentException before any request is sent.
        /// </summary>
        protected Task<TReturnDto> SendWrapperRequestAsync<TRequestDto, TReturnDto>(IWrapperRequestDto<TRequestDto> wrapperRequestDto, CancellationToken cancellationToken = default)
        {
            string httpMethod;
            if (wrapperRequestDto is IGet)
            {
                httpMethod = "GET";
            }
            else if (wrapperRequestDto is IPost)
            {
                httpMethod = "POST";
            }
            else if (wrapperRequestDto is IPut)
            {
                httpMethod = "PUT";
            }
            else if (wrapperRequestDto is IDelete)
            {
                httpMethod = "DELETE";
            }
            else
            {
                throw new ArgumentException($"wrapperRequestDto must implement one of {nameof(IGet)}, {nameof(IPost)}, {nameof(IPut)}, {nameof(IDelete)} interfaces.");
            }

            // The URL is resolved from the wrapper itself, but only its RequestData is sent as the
            // body.
            string url = this.Client.ResolveTypedUrl(httpMethod, wrapperRequestDto);
            // The wrapper's handler is passed explicitly because the body object is not the one
            // that carries it.
            return SendRequest<TReturnDto>(httpMethod, url, wrapperRequestDto.RequestData, wrapperRequestDto as ICustomExceptionHandlerSupport, cancellationToken);
        }

        #region shared methods for projects which need to send changes to ph

        protected async Task<IEnumerable<TEntity>> GetEntities<TEntity>(GetEntitiesRequestDtoBase<TEntity> requestDto, CancellationToken cancellationToken)
            where TEntity : IEntityDto
        {
            // This handler never swallows an error. Non-web exceptions return false and are
            // rethrown. Web errors become a plain Exception carrying the MPH message, or the raw
            // response body when there is none.
            requestDto.CustomExceptionHandler = exception =>
            {
                if(!(exception is WebServiceException webServiceException))
                {
                    return false;
                }

                MphException mphException = webServiceException.GetMphException();

                if (mphException != null)
                {
                    throw new Exception(mphException.Message);
                }

                throw new Exception(webServiceException.ResponseBody);
            };

            return await SendRequest((IReturn<IEnumerable<TEntity>>)requestDto, cancellationToken).ConfigureAwait(false);
        }

        protected Task<List<Guid>> GetDeletedEntities(GetDeletedEntitiesRequestDtoBase getDeletedEntitiesRequestDto, CancellationToken cancellationToken = default)
        {
            // No handler is installed here, so errors propagate unless the given DTO already
            // carries one.
            return SendRequest((IReturn<List<Guid>>)getDeletedEntitiesRequestDto, cancellationToken);
        }

        /// <summary>
        /// On error, Result holds default, Status holds the HTTP status code, and Message holds the
        /// best error text available.
        /// </summary>
        protected async Task<MphResponse<TEntity>> SaveEntity<TEntity>(PutEntityRequestDtoBase<TEntity> putEntityRequestDto, CancellationToken cancellationToken = default)
        {
            MphResponse<TEntity> resp = new MphResponse<TEntity>()
            {
                Successful = false
            };
            
            bool exceptionOccurs = false;
            putEntityRequestDto.CustomExceptionHandler = exception =>
            {
                exceptionOccurs = true;

                if (!(exception is WebServiceException webServiceException))
                {
                    // Non-web exceptions are swallowed as well, leaving Message and Status unset.
                    return true;
                }

                resp.Exception = webServiceException.GetMphException();
                if(resp.Exception != null)
                {
                    string message = null;
                    // For an invalid-request error with model-state entries, message takes the
                    // errors of the last entry visited, joined by ';'. In every other case the MPH
                    // message is used.
                    if (resp.Exception.Message == ApiStrings.TheRequestIsInvalidException)
                    {
                        if (resp.Exception.ModelState?.Values != null && resp.Exception.ModelState.Values.Any())
                        {
                            foreach (var messageError in resp.Exception.ModelState?.Values)
                            {
                                message = messageError.JoinStringsWith(";");
                            }
                        }
                    }

                    resp.Message = message ?? resp.Exception.Message;
                }
                else
                {
                    // Without a readable MPH body, the exception's own message is used.
                    resp.Message = webServiceException.Message;
                }

                resp.Status = webServiceException.StatusCode;

                return true;
            };

            // The put DTO goes through SendWrapperRequestAsync, so the HTTP verb comes from its
            // marker interface.
            resp.Result = await SendWrapperRequestAsync<TEntity, TEntity>(putEntityRequestDto, cancellationToken).ConfigureAwait(false);

            if (!exceptionOccurs)
            {
                resp.Successful = true;
            }

            return resp;
        }

        /// <summary>
        /// Returns null on success, or the MPH error the server reported. Exceptions without a
        /// readable MPH error are rethrown.
        /// </summary>
        protected async Task<MphException> DeleteEntity(DeleteEntityRequestDtoBase deleteEntityRequestDto, CancellationToken cancellationToken = default)
        {
            MphException mphException = null;
            deleteEntityRequestDto.CustomExceptionHandler = exception =>
            {
                if (!(exception is WebServiceException webServiceException))
                {
                    return false;
                }

                mphException = webServiceException.GetMphException();
                return mphException != null;
            };

            await SendRequest((IReturnVoid)deleteEntityRequestDto, cancellationToken).ConfigureAwait(false);

            return mphException;
        }

        #endregion
    }
}
