/*
 * JSON purchase request built from purchase terminal data: the base writes a Payment category
 * header first, and PaymentRequest is rebuilt from the same data each time it is serialized.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Enums.Sunmi;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.Datas.NexoProtocol;

namespace Velsara.Terminals.Models.Requests.Nexo
{
  internal class NexoPurchaseRequest : NexoRequestBase, INexoRequest
  {
    private IPurchaseTerminalData Data { get; }

    internal NexoPurchaseRequest(IPurchaseTerminalData data) : base(SunmiMessageCategoryEnum.Payment)
    {
      Data = data;
    }

    [JsonProperty("PaymentRequest", Order = 2)]
    internal NexoPaymentRequest PaymentRequest => new NexoPaymentRequest(Data);
  }
}
