using Newtonsoft.Json;
using Velsara.Terminals.Enums.Sunmi;
using Velsara.Terminals.Models.Requests.Nexo;
using Velsara.Terminals.Models.Responses;
using Velsara.Terminals.Models.Responses.Nexo;
using Velsara.Terminals.Utils;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Velsara.Terminals.Clients.Network
{
    internal class NexoClient : TerminalNetworkClientBase<NexoRequestBase>
    {
        /// <summary>
        /// Set by SendRequest and read by ReceiveResponse; it holds only the reply to the latest
        /// POST.
        /// </summary>
        private HttpResponseMessage ResponseMessage { get; set; }

        /// <summary>
        /// Category of the last sent request; ReceiveResponse uses it to choose which section of
        /// the reply to read.
        /// </summary>
        private SunmiMessageCategoryEnum SunmiMessageCategory { get; set; }

        public override void CloseConnection()
        {
            throw new NotSupportedException();
        }

        protected override Models.Log.CommunicationTypeEnum CommunicationType => Models.Log.CommunicationTypeEnum.HttpClient;

        public override Task Connect()
        {
            throw new NotSupportedException();
        }

        public override Task ProcessClientJob(Func<Task> clientJob)
        {
            throw new NotSupportedException();
        }

        public override Task<ResponseContainer> ReceiveResponse(int timeout)
        {
            throw new NotSupportedException();
        }

        public override async Task<ResponseContainer> ReceiveResponse()
        {
            var responseContainer = new ResponseContainer();

            var response = await ResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The JSON body is expected to carry a SaleToPOIResponse object at its root.
            var nexoResponse = JsonConvert.DeserializeObject<NexoResponse>(response).SaleToPOIResponse;

            // A category other than Payment or Diagnosis returns the container with no Response
            // assigned.
            switch (SunmiMessageCategory)
            {
                case SunmiMessageCategoryEnum.Payment:
                    responseContainer = FillResponseContainer(responseContainer, nexoResponse.PaymentResponse.Response);
                    break;
                case SunmiMessageCategoryEnum.Diagnosis:
                    responseContainer = FillResponseContainer(responseContainer, nexoResponse.DiagnosisResponse.Response);
                    break;
            }

            return responseContainer;
        }

        private ResponseContainer FillResponseContainer(ResponseContainer responseContainer, Response response)
        {
            // Success is an exact, case-sensitive match of Result with "Success"; any other value,
            // including null, gives false.
            responseContainer.Response = new TerminalResponse
            {
                Success = response.Result == "Success",
                ServerResponse = response.AdditionalResponse
            };

            return responseContainer;
        }

        public override Task<bool> SendRequest(NexoRequestBase request, int timeout)
        {
            throw new NotSupportedException();
        }

        public override async Task<bool> SendRequest(NexoRequestBase request)
        {
            // Reset first so ReceiveResponse never reads the reply to an earlier request when this
            // POST throws.
            ResponseMessage = new HttpResponseMessage();

            SunmiMessageCategory = request.SunmiMessageCategory;

            // The anonymous wrapper produces JSON of the shape {"SaleToPOIRequest": {...}}.
            var content = new StringContent(JsonConvert.SerializeObject(new
            {
                SaleToPOIRequest = request
            }), Encoding.UTF8, "application/json");

            var url = $"http://{IpAddress}:{Port}";

            var httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "<basic-auth-credentials>");
            try
            {
                ResponseMessage = await httpClient.PostAsync(url, content).ConfigureAwait(false);
            }
            catch
            {
                // Any exception from the POST, such as a refused connection, is reported as false
                // instead of being thrown.
                return false;
            }

            // A non-2xx status also gives false, although that reply stays stored in
            // ResponseMessage.
            return ResponseMessage.IsSuccessStatusCode;
        }
    }
}
