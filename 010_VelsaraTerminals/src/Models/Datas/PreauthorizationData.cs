/*
 * Purchase request data that differs from NormalPurchaseData only in its transaction type.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Datas
{
  internal class PreauthorizationData : PurchaseDataBase
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.Preauthorization;
  }
}
