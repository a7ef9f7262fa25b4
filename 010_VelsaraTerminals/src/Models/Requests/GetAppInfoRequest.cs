/*
 * Request type that uses GetAppInfoData and adds no behavior of its own.
 */
using Velsara.Terminals.Models.Datas;

namespace Velsara.Terminals.Models.Requests
{
  internal class GetAppInfoRequest : BProtocolTerminalDataRequestBase<GetAppInfoData>
  {
  }
}
