/*
 * JSON diagnosis request: the base writes the Diagnosis category header first, as Order 1, then a
 * new DiagnosisRequest body as Order 2.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Enums.Sunmi;
using Velsara.Terminals.Models.Datas.NexoProtocol;

namespace Velsara.Terminals.Models.Requests.Nexo
{
  internal class NexoDiagnosisRequest : NexoRequestBase, INexoRequest
  {
    public NexoDiagnosisRequest() : base(SunmiMessageCategoryEnum.Diagnosis)
    {
    }

    [JsonProperty("DiagnosisRequest", Order = 2)]
    internal DiagnosisRequest DiagnosisRequest => new DiagnosisRequest();
  }
}
