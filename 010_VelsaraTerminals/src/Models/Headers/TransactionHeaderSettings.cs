/*
 * Inputs for request headers: the message number, the ERC identification and whether to force the
 * default CRC.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Headers
{
  internal class TransactionHeaderSettings
  {
    internal char MessageNumber { get; set; }
    internal string ErcIdentification { get; set; }
    internal bool UseDefaultCrc { get; set; }
  }
}
