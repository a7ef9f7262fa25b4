/*
 * Reversal request: Initialize applies the header settings and stores the reversal terminal data,
 * which InitializeRequestData passes to ReversalData. Matching checks only the first transaction
 * type field against the expected type, because reversal data carries no amount to compare.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.Datas;
using Velsara.Terminals.Models.Headers;
using Velsara.Terminals.Models.Responses;
using System.Linq;

namespace Velsara.Terminals.Models.Requests
{
  internal class ReversalRequest : BProtocolTerminalDataRequestBase<ReversalData>, IRequestComparableWithResponse
  {
    #region Private properties

    private IReversalTerminalData ReversalTerminalData { get; set; }

    #endregion

    #region Internal methods

    internal void Initialize(TransactionHeaderSettings transactionHeaderSettings, IReversalTerminalData reversalTerminalData)
    {
      Initialize(transactionHeaderSettings);
      ReversalTerminalData = reversalTerminalData;
    }

    #endregion

    #region Protected methods

    protected override void InitializeRequestData(ReversalData completionOfPreauthorizationData)
    {
      completionOfPreauthorizationData.Initialize(ReversalTerminalData);
    }

    #endregion

    #region IRequestComparableWithResponse

    public bool MatchWithResponse(TerminalResponse response, TransactionTypeEnum transactionType)
    {
      // A response with no transaction type field fails here, because the pattern does not match
      // null.
      if (!(response.Data.DataFields.FirstOrDefault(i => i is TransactionTypeField) is TransactionTypeField transactionTypeField))
      {
        return false;
      }

      // The expected type comes from the caller, not from this request's own data.
      if (transactionTypeField.TransactionType != transactionType)
      {
        return false;
      }

      return true;
    }

    #endregion
  }
}
