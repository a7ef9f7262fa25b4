/*
 * Builds the data part of a preauthorization completion from terminal data. Initialize appends
 * fields to DataFields in a fixed order: transaction type, amount, approval code, a customer data
 * field holding the preauthorization code, primary account number and sequence id.
 * MessageData.ToAsciiBytes writes them out in that same order. Nothing clears DataFields, so
 * calling Initialize again appends a second set.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Interfaces;
using Velsara.Terminals.Models.DataFields;
using Velsara.Terminals.Models.DataFields.Subfields;

namespace Velsara.Terminals.Models.Datas
{
  internal class CompletionOfPreauthorizationData : RequestData
  {
    internal override TransactionTypeEnum TransactionType => TransactionTypeEnum.CompletionOfPreauthorization;

    #region Initialization

    internal void Initialize(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      // Adds the transaction type field, which puts it ahead of every field added below.
      Initialize();
      SetAmount1Field(terminalData);
      SetApprovalCodeField(terminalData);
      SetPreauthorizationCodeField(terminalData);
      SetPrimaryAccountNumberField(terminalData);
      SetSequenceIdField(terminalData);
    }

    private void SetAmount1Field(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      var amount1Field = new Amount1Field();
      amount1Field.SetRequestValue(terminalData.TotalAmount);
      DataFields.Add(amount1Field);
    }

    private void SetApprovalCodeField(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      var approvalCodeField = new ApprovalCodeField();
      approvalCodeField.SetRequestValue(terminalData.ApprovalCode);
      DataFields.Add(approvalCodeField);
    }

    private void SetPreauthorizationCodeField(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      // The preauthorization code is never added on its own; it becomes a subfield inside a
      // customer data field, and only that wrapper joins DataFields.
      var preauthorizationDataField = new PreauthorizationDataField();
      preauthorizationDataField.SetRequestValue(terminalData.PreauthorizationCode);

      var customerDataField = new CustomerDataField();
      customerDataField.SetRequestValue(preauthorizationDataField);
      DataFields.Add(customerDataField);
    }

    private void SetPrimaryAccountNumberField(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      var primaryAccountNumberField = new PrimaryAccountNumberField();
      primaryAccountNumberField.SetRequestValue(terminalData.PrimaryAccountNumber);
      DataFields.Add(primaryAccountNumberField);
    }

    private void SetSequenceIdField(ICompletionOfPreauthorizationTerminalData terminalData)
    {
      var sequenceIdField = new SequenceIdField();
      sequenceIdField.SetRequestValue(terminalData.SequenceId);
      DataFields.Add(sequenceIdField);
    }

    #endregion
  }
}
