/*
 * Request data carrying only the GetLastTransaction transaction type field.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Datas
{
  internal class GetLastTransactionData : RequestData
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.GetLastTransaction;
  }
}
