/*
 * Purchase request data whose transaction type field is set to NormalPurchase.
 */
using Velsara.Terminals.Constants;

namespace Velsara.Terminals.Models.Datas
{
  internal class NormalPurchaseData : PurchaseDataBase
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.NormalPurchase;
  }
}
