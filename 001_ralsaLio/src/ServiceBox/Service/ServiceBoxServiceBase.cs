/*
 * Sends a form to the service box on a background thread. Initialize stores the data container.
 * SendData then lets the subclass add extra data, builds the XML request from the container and
 * posts it. It waits up to 60 seconds and turns a timeout or a failed result into an exception.
 * The subclass cleanup hook runs in a finally block after every attempt, on success and failure
 * alike.
 */
using ralsaLio.Exceptions;
using ralsaLio.Resources;
using ralsaLio.ServiceBox.Data;
using ralsaLio.ServiceBox.XmlRequest;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Velsara.Common.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.ServiceBox.Service
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class ServiceBoxServiceBase<TDataContainer, TXmlRequest> : IServiceBoxService<TDataContainer>
        where TDataContainer : ServiceBoxDataContainerBase
        where TXmlRequest : ServiceBoxXmlRequestBase<TDataContainer>, new()
    {
        protected TDataContainer DataContainer { get; set; }

        /// <summary>
        /// Internal, so only subclasses in this assembly can derive from the class.
        /// </summary>
        internal ServiceBoxServiceBase()
        {
        }

        public virtual void Initialize(TDataContainer dataContainer)
        {
            DataContainer = dataContainer;
        }

        /// <summary>
        /// Task.Run moves the whole sequence, including file work in subclasses, off the caller's
        /// thread. Exceptions propagate to the awaiting caller.
        /// </summary>
        public async Task SendData()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // Add additional data to data container
                    await FillDataContainerWithAdditionalData();

                    var xmlRequest = new TXmlRequest();
                    xmlRequest.Initialize(DataContainer);

                    var serverRequest = new ServiceBoxServerRequest(xmlRequest);

                    // Send data
                    var getResponseCancellationTokenSource = new CancellationTokenSource();

                    var getResponceTask = serverRequest.GetResponse(CancellationToken.None);
                    // 60000 ms is a 60-second limit. The request itself gets
                    // CancellationToken.None, so only this delay observes the token.
                    var timeoutTask = Task.Delay(60000, getResponseCancellationTokenSource.Token);

                    // When the delay finishes first, the request is not awaited. It is handed to
                    // IgnoreErrorsUntilCompleted, and the call fails with the localized timeout
                    // message.
                    if (await Task.WhenAny(getResponceTask, timeoutTask) == timeoutTask)
                    {
                        getResponceTask.IgnoreErrorsUntilCompleted();
                        throw new ServiceBoxException(Strings.ServiceBoxTimeouted);
                    }

                    var response = await getResponceTask;
                    getResponseCancellationTokenSource.Cancel();// Task is completed, cancel timeout. GetResponse is not a cancelable task; don't pass the token

                    // Get response
                    var serviceBoxResponse = new ServiceBoxResponse(response);

                    // Check response result
                    var result = serviceBoxResponse.GetResult();
                    // A response that arrives but reports no success still fails the call, using
                    // the server's error message.
                    if (!result.Success)
                    {
                        throw new Exception(result.ErrorMessage);
                    }
                }
                finally
                {
                    FinalizeSendData();
                }
            });
        }

        protected abstract Task FillDataContainerWithAdditionalData();

        protected abstract void FinalizeSendData();
    }
}
