/*
 * Root object for deserializing a Nexo JSON reply, mapped to its SaleToPOIResponse member.
 */
using Newtonsoft.Json;

namespace Velsara.Terminals.Models.Responses.Nexo
{
    public class NexoResponse
    {
        [JsonProperty("SaleToPOIResponse")]
        public SaleToPOIResponse SaleToPOIResponse { get; set; }
    }
}
