/*
 * Request type that uses GetLastTransactionData and adds no members.
 */
using Velsara.Terminals.Models.Datas;

namespace Velsara.Terminals.Models.Requests
{
  internal class GetLastTransactionRequest : BProtocolTerminalDataRequestBase<GetLastTransactionData>
  {
  }
}
