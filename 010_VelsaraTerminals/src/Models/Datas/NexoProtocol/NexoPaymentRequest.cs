/*
 * JSON payment body built from purchase terminal data. SaleData is created once and then reused,
 * while PaymentTransaction, PaymentData and ProprietaryTags are built anew on every read, so each
 * serialization reflects the current Data.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.DataFields.NexoProtocol.NormalPurchase;
using Velsara.Terminals.Models.Requests.Nexo;

namespace Velsara.Terminals.Models.Datas.NexoProtocol
{
  internal class NexoPaymentRequest : INexoRequest
  {
    private SaleData saleData;

    [JsonProperty]
    public SaleData SaleData => saleData ?? (saleData = new SaleData());

    [JsonProperty]
    public PaymentTransaction PaymentTransaction => new PaymentTransaction(Data);

    [JsonProperty]
    public PaymentData PaymentData => new PaymentData();

    [JsonProperty]
    public ProprietaryTags ProprietaryTags => new ProprietaryTags(Data);

    private IPurchaseTerminalData Data { get; }

    internal NexoPaymentRequest(IPurchaseTerminalData data)
    {
      Data = data;
    }
  }
}
