/*
 * Amount block of a JSON purchase request. Currency is fixed to "CZK", and RequestedAmount is
 * copied from the purchase data's TotalAmount when the object is built.
 */
namespace Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase.PaymentTransactionFields
{
    using Interfaces;
    using Newtonsoft.Json;

    public class AmountsReq
    {
        public const string CurrencyCzk = "CZK";

        [JsonProperty]
        public string Currency { get; set; }

        [JsonProperty]
        public decimal RequestedAmount { get; set; }

        public AmountsReq(IPurchaseTerminalData data)
        {
            Currency = CurrencyCzk;
            RequestedAmount = data.TotalAmount;
        }
    }
}
