/*
 * JSON wrapper for the transaction part of a purchase, built over the purchase data.
 */
namespace Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase
{
    using Interfaces;
    using Newtonsoft.Json;
    using Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase.PaymentTransactionFields;

    public class PaymentTransaction
    {
        private readonly IPurchaseTerminalData data;

        public PaymentTransaction(IPurchaseTerminalData data)
        {
            this.data = data;
        }

        /// <summary>
        /// A new AmountsReq is built on every read, so serialization uses the current TotalAmount
        /// of data.
        /// </summary>
        [JsonProperty]
        public AmountsReq AmountsReq => new AmountsReq(data);
    }
}
