/*
 * Shared request logic for purchases. Initialize applies the header settings and keeps the
 * purchase terminal data, which InitializeRequestData passes to the data object to build its
 * fields. A response matches only when its first transaction type field has the expected type and
 * its first amount field equals the amount this request sent.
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
  internal abstract class PurchaseRequestBase<TData> : BProtocolTerminalDataRequestBase<TData>, IPurchaseRequest, IRequestComparableWithResponse where TData : PurchaseDataBase, new()
  {
    #region Protected properties

    protected IPurchaseTerminalData PurchaseTerminalData { get; set; }

    #endregion

    #region Public methods

    public void Initialize(TransactionHeaderSettings transactionHeaderSettings, IPurchaseTerminalData purchaseTerminalData)
    {
      Initialize(transactionHeaderSettings);
      PurchaseTerminalData = purchaseTerminalData;
    }

    #endregion

    #region Protected methods

    protected override void InitializeRequestData(TData completionOfPreauthorizationData)
    {
      completionOfPreauthorizationData.Initialize(PurchaseTerminalData);
    }

    #endregion

    #region IRequestComparableWithResponse

    public bool MatchWithResponse(TerminalResponse response, TransactionTypeEnum transactionType)
    {
      if (!(response.Data.DataFields.FirstOrDefault(i => i is TransactionTypeField) is TransactionTypeField transactionTypeField))
      {
        return false;
      }

      if (transactionTypeField.TransactionType != transactionType)
      {
        return false;
      }

      if (!(response.Data.DataFields.FirstOrDefault(i => i is Amount1Field) is Amount1Field amountField))
      {
        return false;
      }

      // Compares parsed decimals, so a response value of 1250, read as 12.50, matches a request
      // for 12.5.
      if (amountField.TotalAmount != RequestData.Amount1Field.TotalAmount)
      {
        return false;
      }

      return true;
    }

    #endregion

    #region IPurchaseRequest

    /// <summary>
    /// Exposes the typed request data through the interface as its RequestData base type.
    /// </summary>
    RequestData IPurchaseRequest.RequestData => RequestData;

    #endregion
  }
}
