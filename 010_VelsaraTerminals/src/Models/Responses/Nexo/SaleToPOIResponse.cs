/*
 * Body of a Nexo reply, holding a payment response or a diagnosis response under their JSON names;
 * a member absent from the JSON stays null.
 */
using Newtonsoft.Json;

namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class SaleToPOIResponse
    {
        [JsonProperty("PaymentResponse")]
        public PaymentResponse PaymentResponse { get; set; }

        [JsonProperty("DiagnosisResponse")]
        public DiagnosisResponse DiagnosisResponse { get; set; }
    }
}
