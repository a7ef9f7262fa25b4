/*
 * Purchase request that uses PreauthorizationData; all behavior comes from PurchaseRequestBase.
 */
using Velsara.Terminals.Models.Datas;

namespace Velsara.Terminals.Models.Requests
{
  internal class PreauthorizationRequest : PurchaseRequestBase<PreauthorizationData>
  {
  }
}
