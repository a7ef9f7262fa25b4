/*
 * Request for completing a preauthorization. Initialize applies the header settings and stores the
 * terminal data, which InitializeRequestData later passes to the data object. A response matches
 * when its first transaction type field equals the expected type; no amount or code is compared.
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
  internal class CompletionOfPreauthorizationRequest : BProtocolTerminalDataRequestBase<CompletionOfPreauthorizationData>, IRequestComparableWithResponse
  {
    #region Private properties

    private ICompletionOfPreauthorizationTerminalData TerminalData { get; set; }

    #endregion

    #region Internal methods

    internal void Initialize(TransactionHeaderSettings transactionHeaderSettings, ICompletionOfPreauthorizationTerminalData terminalData)
    {
      Initialize(transactionHeaderSettings);
      TerminalData = terminalData;
    }

    #endregion

    #region Protected methods

    protected override void InitializeRequestData(CompletionOfPreauthorizationData completionOfPreauthorizationData)
    {
      completionOfPreauthorizationData.Initialize(TerminalData);
    }

    #endregion

    #region IRequestComparableWithResponse

    public bool MatchWithResponse(TerminalResponse response, TransactionTypeEnum transactionType)
    {
      // FirstOrDefault returns null when there is no transaction type field, and the type pattern
      // fails on null, so such a response is rejected.
      if (!(response.Data.DataFields.FirstOrDefault(i => i is TransactionTypeField) is TransactionTypeField transactionTypeField))
      {
        return false;
      }

      if (transactionTypeField.TransactionType != transactionType)
      {
        return false;
      }

      return true;
    }

    #endregion
  }
}
