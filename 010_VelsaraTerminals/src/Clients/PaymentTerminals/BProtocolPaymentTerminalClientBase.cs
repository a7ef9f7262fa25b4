/*
 * Builds the success result of a B-protocol payment from a terminal response.
 * SetSuccessTerminalResult copies the variable symbol, approval code, card number, sequence ID and
 * partial-approval details from the response's data fields into a PaymentTerminalResult. It adds
 * the preauthorization code only for preauthorization requests. Each helper finds its field by
 * type in Response.Data.DataFields and leaves the result property unchanged when that field is
 * absent. Success is set only after all fields have been copied.
 */
namespace Velsara.Terminals.Clients.PaymentTerminals
{
    using Models.DataFields;
    using Models.DataFields.Subfields;
    using Clients.Network;
    using Models.Requests;
    using Models.Responses;
    using Models.Results;
    using System.Linq;
    using VariableSymbol;
    using Utils;

    internal abstract class BProtocolPaymentTerminalClientBase<TTerminalNetworkClient> : PaymentTerminalClientBase<TTerminalNetworkClient, IBProtocolTerminalRequest> 
        where TTerminalNetworkClient : class, ITerminalNetworkClient<IBProtocolTerminalRequest>, new()
    {
        /// <summary>
        /// The variable symbol reads purchaseRequest.Header.TransactionTime and
        /// TerminalSettings.ErcIdentification, so the request header must be set. The
        /// single-argument overload runs last, so Success becomes true only after every field has
        /// been copied.
        /// </summary>
        protected void SetSuccessTerminalResult(PaymentTerminalResult terminalResult, ResponseContainer responseContainer, IPurchaseRequest purchaseRequest)
        {
            SetVariableSymbol(terminalResult, responseContainer, purchaseRequest, TerminalSettings.ErcIdentification);
            SetApprovalCode(terminalResult, responseContainer);
            SetPrimaryAccountNumber(terminalResult, responseContainer);
            SetSequenceId(terminalResult, responseContainer);
            SetPartialApprovement(terminalResult, responseContainer);
            if (purchaseRequest is PreauthorizationRequest)
            {
                SetPreauthorizationCode(terminalResult, responseContainer);
            }
            SetSuccessTerminalResult(terminalResult);
        }

        /// <summary>
        /// Copies the response code unchanged and takes the message text from
        /// GetTerminalResponseMessage. Success is not changed here.
        /// </summary>
        protected void SetTerminalResultResponseCodeAndMessage(TerminalResult terminalResult, TerminalResponse terminalResponse)
        {
            terminalResult.ResponseCode = terminalResponse.ResponseCode;
            terminalResult.ResponseMessage = GetTerminalResponseMessage(terminalResponse);
        }

        protected void SetSuccessTerminalResult(TerminalResult terminalResult)
        {
            terminalResult.Success = true;
        }

        /// <summary>
        /// The card part of the symbol is the last four characters of the response's PAN. When the
        /// PAN is missing it is an empty string, so the symbol is still built without it.
        /// </summary>
        private void SetVariableSymbol(PaymentTerminalResult terminalResult, ResponseContainer responseContainer, IPurchaseRequest purchaseRequest, string ercIdentification)
        {
            var variableSymbolData = new BProtocolVariableSymbolData
            {
                ErcIdentification = ercIdentification,
                TransactionDate = purchaseRequest.Header.TransactionTime,
                LastFourCharactersOfCardNumber = GetLastFourCharactersOfCardNumber(responseContainer)
            };
            terminalResult.VariableSymbol = new BProtocolVariableSymbolService().CreateVariableSymbol(variableSymbolData);
        }

        /// <summary>
        /// A missing or empty approval code is skipped rather than written as an empty value over
        /// an existing one.
        /// </summary>
        private void SetApprovalCode(PaymentTerminalResult terminalResult, ResponseContainer responseContainer)
        {            
            var approvalCode = responseContainer.Response.Data.DataFields.FirstOrDefault(df => df is ApprovalCodeField) as ApprovalCodeField;
            if (string.IsNullOrEmpty(approvalCode?.ApprovalCode))
            {
                return;
            }
            terminalResult.ApprovalCode = approvalCode.ApprovalCode;
        }

        /// <summary>
        /// Only a missing field is skipped. An empty PAN is still copied, unlike the approval code.
        /// </summary>
        private void SetPrimaryAccountNumber(PaymentTerminalResult terminalResult, ResponseContainer responseContainer)
        {
            var primaryAccountNumber = responseContainer.Response.Data.DataFields.FirstOrDefault(df => df is PrimaryAccountNumberField) as PrimaryAccountNumberField;
            if (primaryAccountNumber == null)
            {
                return;
            }
            terminalResult.PrimaryAccountNumber = primaryAccountNumber.PrimaryAccountNumber;
        }

        private void SetSequenceId(PaymentTerminalResult terminalResult, ResponseContainer responseContainer)
        {
            // Stores the field's raw text, not the shift, batch and sequence numbers that
            // SequenceIdField parses out.
            var sequenceId = responseContainer.Response.Data.DataFields.FirstOrDefault(df => df is SequenceIdField) as SequenceIdField;
            if (sequenceId == null)
            {
                return;
            }
            terminalResult.SequenceId = sequenceId.FieldData;
        }

        /// <summary>
        /// The amount is copied only when an Amount1Field is also present. IsPartialApprovement can
        /// therefore be true while PartialApprovementAmount stays unset.
        /// </summary>
        private void SetPartialApprovement(PaymentTerminalResult terminalResult, ResponseContainer responseContainer)
        {
            if(!responseContainer.Response.IsPartialApprovement)
            {
                return;
            }
            terminalResult.IsPartialApprovement = true;

            // when transaction is not fully covered, then amount is present in response
            var amount1 = responseContainer.Response.Data.DataFields.FirstOrDefault(df => df is Amount1Field) as Amount1Field;
            if (amount1 == null)
            {
                return;
            }
            terminalResult.PartialApprovementAmount = amount1.TotalAmount;
        }

        /// <summary>
        /// Checks the CustomerDataFields in order and stops at the first one whose subfields
        /// contain a PreauthorizationDataField. If none does, PreauthorizationCode stays unset.
        /// </summary>
        private void SetPreauthorizationCode(PaymentTerminalResult terminalResult, ResponseContainer responseContainer)
        {
            // for preauthorization, there is more than one (maybe not needed) CustomerDataField, so loop it
            foreach (var customerDataField in responseContainer.Response.Data.DataFields.Where(df => df is CustomerDataField))
            {
                var preauthorizationDataField = ((CustomerDataField)customerDataField).Subfields.FirstOrDefault(df => df is PreauthorizationDataField) as PreauthorizationDataField;
                if (preauthorizationDataField != null)
                {
                    terminalResult.PreauthorizationCode = preauthorizationDataField.FieldData;
                    return;
                }
            }
        }

        private string GetLastFourCharactersOfCardNumber(ResponseContainer responseContainer)
        {
            var lastFourCharactersOfCardNumber = string.Empty;
            var primaryAccountNumberField = responseContainer.Response.Data.DataFields.FirstOrDefault(i => i is PrimaryAccountNumberField) as PrimaryAccountNumberField;
            if (!string.IsNullOrEmpty(primaryAccountNumberField?.PrimaryAccountNumber))
            {
                var pan = primaryAccountNumberField.PrimaryAccountNumber;
                // Math.Max keeps the start index at zero for short numbers. A 16-character PAN
                // gives start 12 and its last four characters, while "12" gives start 0 and
                // returns "12" whole.
                lastFourCharactersOfCardNumber = pan.Substring(System.Math.Max(0, pan.Length - 4));
            }
            return lastFourCharactersOfCardNumber;
        }
    }
}
