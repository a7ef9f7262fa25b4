/*
 * Base for JSON requests. It stores the message category, builds a new MessageHeader from it on
 * each read and writes that header first; the category itself is left out of the JSON.
 */
using Newtonsoft.Json;
using Velsara.Terminals.Enums.Sunmi;
using Velsara.Terminals.Models.Headers;

namespace Velsara.Terminals.Models.Requests.Nexo
{
  internal abstract class NexoRequestBase : ITerminalRequest
  {
    protected NexoRequestBase(SunmiMessageCategoryEnum sunmiMessageCategoryEnum)
    {
      SunmiMessageCategory = sunmiMessageCategoryEnum;
    }

    [JsonProperty("MessageHeader", Order = 1)]
    internal NexoMessageHeader SunmiMessageHeader => new NexoMessageHeader(SunmiMessageCategory);

    [JsonIgnore]
    internal SunmiMessageCategoryEnum SunmiMessageCategory { get; }
  }
}
