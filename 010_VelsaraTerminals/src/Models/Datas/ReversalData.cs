/*
 * Builds reversal request data: the transaction type field first, then the approval code, then a
 * customer data field that holds the preauthorization code as a subfield. No amount field is
 * added, so nothing here supports an amount check against the response.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.DataFields.Subfields;

namespace Velsara.Terminals.Models.Datas
{
  internal class ReversalData : RequestData
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.Reversal;

    #region Initialization

    internal void Initialize(IReversalTerminalData reversalTerminalData)
    {
      Initialize();
      SetApprovalCodeField(reversalTerminalData);
      SetPreauthorizationCodeField(reversalTerminalData);
    }

    private void SetApprovalCodeField(IReversalTerminalData reversalTerminalData)
    {
      var approvalCodeField = new ApprovalCodeField();
      approvalCodeField.SetRequestValue(reversalTerminalData.ApprovalCode);
      DataFields.Add(approvalCodeField);
    }

    private void SetPreauthorizationCodeField(IReversalTerminalData reversalTerminalData)
    {
      var preauthorizationDataField = new PreauthorizationDataField();
      preauthorizationDataField.SetRequestValue(reversalTerminalData.PreauthorizationCode);

      // Only the wrapping customer data field enters DataFields; the subfield is reached through
      // it.
      var customerDataField = new CustomerDataField();
      customerDataField.SetRequestValue(preauthorizationDataField);
      DataFields.Add(customerDataField);
    }

    #endregion
  }
}
