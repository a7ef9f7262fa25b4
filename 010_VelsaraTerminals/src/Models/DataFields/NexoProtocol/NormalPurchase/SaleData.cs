/*
 * JSON sale data holding one SaleTransactionId.
 */
namespace Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase
{
    using Newtonsoft.Json;
    using SaleDataFields;

    public class SaleData
    {
        private SaleTransactionId saleTransactionId;

        /// <summary>
        /// Created on first read and reused, so serializing the same SaleData twice sends the same
        /// ID and timestamp.
        /// </summary>
        [JsonProperty("SaleTransactionID")]
        public SaleTransactionId SaleTransactionId => saleTransactionId ?? (saleTransactionId = new SaleTransactionId());
    }
}
