/*
 * Request type that sends PassivateData and declares nothing of its own.
 */
using Velsara.Terminals.Models.Datas;

namespace Velsara.Terminals.Models.Requests
{
  internal class PassivateRequest : BProtocolTerminalDataRequestBase<PassivateData>
  {
  }
}
