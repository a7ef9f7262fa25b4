/*
 * Request data with no fields beyond the GetAppInfo transaction type.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Datas
{
  internal class GetAppInfoData : RequestData
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.GetAppInfo;
  }
}
