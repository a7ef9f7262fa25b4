/*
 * Decides whether a document payment goes to a payment terminal and records the terminal's outcome
 * on the payment. A caller first gets a status and matching accounting, may ask the user to
 * confirm, and then calls one Resolve method after the terminal replies. The Resolve methods write
 * status and terminal fields directly onto the payment object and do nothing for a null payment.
 */
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Repositories.CompanyDatabase;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Models.Log;
using Velsara.Terminals.Models.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ralsaLio.Services;
using Strings = ralsaLio.Resources.Strings;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Constants;
using Velsara.Terminals.Interfaces.Log;

namespace ralsaLio.PaymentTerminals
{
    public static class PaymentTerminalHelper
    {
        /// <summary>
        /// A new list is built on every read, so a caller changing its copy affects no other
        /// caller.
        /// </summary>
        public static List<PaymentTerminalTypeEnum> SupportedPaymentTerminals =>
            new List<PaymentTerminalTypeEnum>()
            {
                PaymentTerminalTypeEnum.IngenicoCsob,
                PaymentTerminalTypeEnum.YomaniKb,
                PaymentTerminalTypeEnum.SunmiNexo
            };


        public static (PaymentTerminalStatusEnum Status, PaymentMethodAccountingHelper PaymentMethodAccounting)
            GetPaymentTerminalStatusAndAccounting(GridDocumentPayment payment, List<PaymentMethod> paymentMethods, Settings settings, Company company)
        {
            // When the lookup yields no method, the private overload receives null and returns
            // DoNotSend.
            PaymentMethod paymentMethod = paymentMethods.FirstOrDefaultByPaymentIdentifier(payment);
            return GetPaymentTerminalStatusAndAccounting(payment, paymentMethod, settings, company);
        }

        /// <summary>
        /// Returns DoNotSend with null accounting unless all of these hold: the terminal is enabled,
        /// a method was found, the payment is by credit card, an accounting matches the company
        /// centre and terminal type, and the amount is positive.
        /// </summary>
        private static (PaymentTerminalStatusEnum Status, PaymentMethodAccountingHelper PaymentMethodAccounting)
            GetPaymentTerminalStatusAndAccounting(GridDocumentPayment payment, PaymentMethod paymentMethod, Settings settings, Company company)
        {
            PaymentTerminalStatusEnum paymentTerminalStatus = PaymentTerminalStatusEnum.DoNotSend;
            PaymentMethodAccountingHelper paymentMethodAccounting = null;

            if (settings.IsTerminalUsed && paymentMethod != null && payment.PaymentType == PaymentType.creditCard)
            {
                // Only the first accounting matching the company centre and the configured
                // terminal type is used; later matches are ignored.
                paymentMethodAccounting = paymentMethod
                    .PaymentMethodAccountings
                    .FirstOrDefault(i => i.GetIsAssociatedWithTerminal(company.Centre, settings.PaymentTerminalType));

                // A zero or negative amount leaves the status DoNotSend, even though the matching
                // accounting is still returned.
                if (paymentMethodAccounting != null && payment.AcceptedAmountInCzk > 0)
                {
                    // A payment already finished manually must not be sent to the terminal again,
                    // so it is marked SuccessByUser instead of Waiting.
                    paymentTerminalStatus = payment.IsManualPaymentTerminalFinishActive ? PaymentTerminalStatusEnum.SuccessByUser : PaymentTerminalStatusEnum.Waiting;
                }
            }

            // Example: a credit card payment of 500 with a matching accounting and manual finish
            // off gives Waiting. The same payment at 0 gives DoNotSend together with that
            // accounting.
            return (paymentTerminalStatus, paymentMethodAccounting);
        }


        /// <summary>
        /// Returns InProgress at once, with no dialog, when confirmation is switched
        /// off.
        /// </summary>
        public static async Task<PaymentTerminalStatusEnum> ConfirmPaymentTerminalRequest(
            GridDocumentPayment payment, bool terminalPaymentConfirmation)
        {
            if (!terminalPaymentConfirmation)
            {
                return PaymentTerminalStatusEnum.InProgress;
            }

            IDialogService dialogService = DependencyService.Get<IDialogService>();
            // The amount shown is AcceptedAmountInCzk, placed into the localized message template.
            string message = string.Format(Strings.PaymentWillBeSentToTerminal, payment.AcceptedAmountInCzk);
            bool confirmTerminalPayment = await dialogService.ShowDialogAsync(Strings.Notification, message, Strings.Yes, Strings.No);

            // Declining keeps the payment Waiting so it can be sent later. Confirming, or having
            // confirmation switched off, both yield InProgress.
            return confirmTerminalPayment ? PaymentTerminalStatusEnum.InProgress : PaymentTerminalStatusEnum.Waiting;
        }


        public static void ResolveSuccessfulPaymentTerminal(
            GridDocumentPayment payment, PaymentTerminalResult terminalResult, PaymentMethodAccountingHelper paymentMethodAccounting)
        {
            if (payment != null)
            {
                // These terminal identifiers are the same fields a successful reversal later
                // clears.
                payment.VariableSymbol = terminalResult.VariableSymbol;
                payment.ApprovalCode = terminalResult.ApprovalCode;
                payment.PreauthorizationCode = terminalResult.PreauthorizationCode;
                payment.PrimaryAccountNumber = terminalResult.PrimaryAccountNumber;
                payment.SequenceId = terminalResult.SequenceId;

                // A non-empty preauthorization code gives PreAuthorized, which stays until a
                // completion sets Success. A null or empty code gives Success directly.
                payment.PaymentTerminalStatus = string.IsNullOrEmpty(terminalResult.PreauthorizationCode)
                    ? PaymentTerminalStatusEnum.Success
                    : PaymentTerminalStatusEnum.PreAuthorized;

                // Bank account IDs are fetched only when an accounting was found. Otherwise
                // BankAccountPhIds keeps whatever value it already had.
                if (paymentMethodAccounting != null)
                {
                    var bankAccountRepository = ContainerProvider.Resolve<BankAccountRepository>();
                    payment.BankAccountPhIds = bankAccountRepository.GetBankAccountPhIds(paymentMethodAccounting.BankAccountId);
                }
            }
        }

        /// <summary>
        /// A reversal returns the payment to Waiting and clears every terminal-derived field,
        /// so it can be sent again.
        /// </summary>
        public static void ResolveSuccessfulReversal(
            GridDocumentPayment payment)
        {
            if (payment != null)
            {
                payment.PaymentTerminalStatus = PaymentTerminalStatusEnum.Waiting;
                payment.VariableSymbol = null;
                payment.ApprovalCode = null;
                payment.PrimaryAccountNumber = null;
                payment.SequenceId = null;
                payment.PreauthorizationCode = null;
                payment.BankAccountPhIds = null;
            }
        }

        public static void ResolveSuccessfulCompeltionOfPreauthorization(
            GridDocumentPayment payment)
        {
            if (payment != null)
            {
                // Completion changes only the status; the preauthorization code and the other
                // terminal fields stay on the payment.
                payment.PaymentTerminalStatus = PaymentTerminalStatusEnum.Success;
            }
        }

        public static void ResolveUnsuccessfulPaymentTerminal(GridDocumentPayment payment)
        {
            if (payment != null)
            {
                // A failure only returns the status to Waiting and leaves any terminal fields
                // stored earlier untouched.
                payment.PaymentTerminalStatus = PaymentTerminalStatusEnum.Waiting;
            }
        }
    }
}
