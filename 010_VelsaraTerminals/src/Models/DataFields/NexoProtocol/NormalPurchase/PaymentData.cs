/*
 * JSON payment data whose PaymentType always serializes as "Normal".
 */
namespace Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase
{
    using Newtonsoft.Json;
    
    public class PaymentData
    {
        public const string PaymentTypeConst = "Normal";

        [JsonProperty]
        public string PaymentType => PaymentTypeConst;
    }
}
