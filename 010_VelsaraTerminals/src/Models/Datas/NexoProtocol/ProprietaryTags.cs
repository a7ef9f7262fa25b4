/*
 * Computes the variable symbol once, at construction, by passing the purchase document number to
 * NexoVariableSymbolService; the result is serialized as VariableSymbol.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.VariableSymbol;

namespace Velsara.Terminals.Models.Datas.NexoProtocol
{
  internal class ProprietaryTags
  {
    [JsonProperty]
    public string VariableSymbol { get; set; }

    public ProprietaryTags(IPurchaseTerminalData purchaseTerminalData)
    {
      VariableSymbol = new NexoVariableSymbolService().CreateVariableSymbol(new NexoVariableSymbolData
      {
        DocumentNumber = purchaseTerminalData.DocumentNumber
      });
    }
  }
}
