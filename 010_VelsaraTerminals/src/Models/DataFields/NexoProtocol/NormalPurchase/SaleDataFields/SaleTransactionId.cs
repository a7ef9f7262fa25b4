/*
 * Sale transaction ID and timestamp for JSON, each generated on first read and then fixed.
 */
namespace Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase.SaleDataFields
{
    using Newtonsoft.Json;
    using System;

    public class SaleTransactionId
    {
        private string transactionId;
        private string timeStamp;

        /// <summary>
        /// Guid format "N" gives 32 hex digits without hyphens.
        /// </summary>
        [JsonProperty("TransactionID")]
        public string TransactionId => transactionId ?? (transactionId = Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The "s" pattern is the sortable local time, with no offset and no fractional seconds.
        /// </summary>
        [JsonProperty]
        public string TimeStamp => timeStamp ?? (timeStamp = DateTimeOffset.Now.ToString("s"));
    }
}
