/*
 * Request data carrying only the Passivate transaction type field.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Datas
{
  internal class PassivateData : RequestData
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.Passivate;
  }
}
