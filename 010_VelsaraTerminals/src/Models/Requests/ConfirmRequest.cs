/*
 * Request whose GetData always returns an empty data part.
 */
namespace Velsara.Terminals.Models.Requests
{
  internal class ConfirmRequest : BProtocolTerminalRequestBase
  {
    protected override byte[] GetData()
    {
      return new byte[] { };
    }
  }
}
