/*
 * JSON body of a diagnosis request, whose HostDiagnosisFlag always serializes as true.
 */
using Newtonsoft.Json;

namespace Velsara.Terminals.Models.Datas.NexoProtocol
{
  public class DiagnosisRequest
  {
    [JsonProperty]
    public bool HostDiagnosisFlag => true;
  }
}
