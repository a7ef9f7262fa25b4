/*
 * Builds the data part shared by purchase-style requests. It appends the transaction type, the
 * amount, the currency code and, when partial approval is enabled, a customer data field wrapping
 * the partial approval subfield, in that order. The amount field is also kept in Amount1Field, so
 * a request can compare it with the amount in a response.
 */
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.DataFields.Subfields;

namespace Velsara.Terminals.Models.Datas
{
  internal abstract class PurchaseDataBase : RequestData
  {
    #region Internal properties

    internal Amount1Field Amount1Field { get; private set; }

    #endregion

    #region Initialization

    internal void Initialize(IPurchaseTerminalData purchaseTerminalData)
    {
      Initialize();
      SetAmount1Field(purchaseTerminalData);
      SetCurrencyCodeField();
      SetPartialApprovementField(purchaseTerminalData);
    }

    private void SetAmount1Field(IPurchaseTerminalData purchaseTerminalData)
    {
      Amount1Field = new Amount1Field();
      Amount1Field.SetRequestValue(purchaseTerminalData.TotalAmount);
      DataFields.Add(Amount1Field);
    }

    private void SetCurrencyCodeField()
    {
      var currencyCodeField = new CurrencyCodeField();
      currencyCodeField.SetRequestValue();
      DataFields.Add(currencyCodeField);
    }

    private void SetPartialApprovementField(IPurchaseTerminalData purchaseTerminalData)
    {
      // When partial approval is off, no customer data field is added at all.
      if(!purchaseTerminalData.IsPartialApprovementEnabled)
      {
        return;
      }

      var partialApprovementField = new PartialApprovementField();
      partialApprovementField.SetRequestValue();

      var customerDataField = new CustomerDataField();
      customerDataField.SetRequestValue(partialApprovementField);
      DataFields.Add(customerDataField);
    }

    #endregion
  }
}
