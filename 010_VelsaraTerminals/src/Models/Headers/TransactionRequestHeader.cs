/*
 * Request header that adds the message number from the settings to the base request header fields.
 */
namespace Velsara.Terminals.Models.Headers
{
  internal class TransactionRequestHeader : RequestHeaderBase
  {
    internal TransactionRequestHeader(TransactionHeaderSettings transactionHeaderSettings) : base(transactionHeaderSettings)
    {
      MessageNumber = transactionHeaderSettings.MessageNumber;
    }
  }
}
