/*
 * Purchase request that uses NormalPurchaseData; all behavior comes from PurchaseRequestBase.
 */
using Velsara.Terminals.Models.Datas;

namespace Velsara.Terminals.Models.Requests
{
  internal class NormalPurchaseRequest : PurchaseRequestBase<NormalPurchaseData>
  {
  }
}
