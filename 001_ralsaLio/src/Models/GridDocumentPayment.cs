/*
 * A payment row for an editable payment grid that keeps the accepted amount and the CZK amount in
 * step. All change handling runs through the OnPropertyChanged override. Choosing a payment method
 * copies that method's rate, ticket value and type. A change of type or of the CZK amount
 * recomputes AcceptedAmount, and a change of AcceptedAmount recomputes the CZK amount through
 * DocumentPaymentHelper. A private flag stops that pair from endlessly recomputing each other.
 * Instances come from the factory methods, which attach the payment-method list used for lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using ralsaLio.Constants;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.PaymentTerminals.VariableSymbol;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using Newtonsoft.Json;

namespace ralsaLio.Models
{
    public class GridDocumentPayment : DocumentPayment
    {
        private bool isEdited;
        private bool showAsSingle;
        private bool isManualPaymentTerminalFinishActive;
        private string manualVariableSymbol;

        /// <summary>
        /// True only while the CZK amount is being derived from AcceptedAmount, so the CZK change
        /// this causes does not recompute AcceptedAmount again.
        /// </summary>
        private bool AcceptedAmountInCzkIsCalculatedPrimarily { get; set; }
        /// <summary>
        /// The list used to resolve PaymentMethodId; if it is null, it is loaded from
        /// PaymentMethodService on the first method change. It is private, so Newtonsoft does not
        /// serialize it.
        /// </summary>
        private List<PaymentMethod> PaymentMethods { get; set; }

        public string Name { get; set; }
        public string Accepted => AcceptedAmount.ToCzString();
        public string AcceptedInCzk => AcceptedAmountInCzk.ToCzString();

        public bool IsEdited
        {
            get => isEdited;
            set
            {
                if (isEdited != value)
                {
                    isEdited = value;
                    OnPropertyChanged(nameof(IsEdited));
                }
            }
        }

        public bool ShowAsSingle
        {
            get => showAsSingle;
            set
            {
                if (showAsSingle != value)
                {
                    showAsSingle = value;
                    OnPropertyChanged(nameof(ShowAsSingle));
                }
            }
        }

        /// <summary>
        /// Only foreign-currency and ticket payments have an accepted amount that differs from the
        /// CZK amount.
        /// </summary>
        public bool IsAcceptedAmountInCzkVisible => PaymentType.In(PaymentType.foreignCurrency, PaymentType.ticket);

        /// <summary>
        /// Ticket payments are rounded up to whole tickets, so decimal input is turned off for
        /// them.
        /// </summary>
        public bool IsDecimalAcceptedAmountEnabled => PaymentType != PaymentType.ticket;
        /// <summary>
        /// True while the terminal payment is in progress or has succeeded.
        /// </summary>
        public bool IsPaymentBlockedByTerminal => PaymentTerminalStatus.In(
            PaymentTerminalStatusEnum.InProgress,
            PaymentTerminalStatusEnum.Success);

        public bool IsManualPaymentTerminalFinishEnabled => PaymentTerminalStatus.In(
            PaymentTerminalStatusEnum.Waiting,
            PaymentTerminalStatusEnum.Waiting);

        public bool IsManualPaymentTerminalFinishActive
        {
            get => isManualPaymentTerminalFinishActive;
            set
            {
                if (isManualPaymentTerminalFinishActive == value)
                {
                    return;
                }

                isManualPaymentTerminalFinishActive = value;
                OnPropertyChanged(nameof(IsManualPaymentTerminalFinishActive));

                // A symbol is generated only when turning on with none entered, using the
                // configured terminal type and the stored document's number (none yet before the
                // document is stored, nor in a JSON copy, which sets DocumentId later). Turning off
                // keeps the symbol.
                if (isManualPaymentTerminalFinishActive && string.IsNullOrWhiteSpace(ManualVariableSymbol))
                {
                    ManualVariableSymbol = ContainerProvider.Resolve<IVariableSymbolProvider>()
                        .GetVariableSymbol(CompanyCacheProvider.Settings.PaymentTerminalType, ContainerProvider.Resolve<Repositories.CompanyDatabase.Documents.SaleVoucherRepository>()
                            .GetQuery().FirstOrDefault(i => i.Id == DocumentId)?.DocumentNumber ?? string.Empty);
                }
            }
        }

        public string ManualVariableSymbol
        {
            get => manualVariableSymbol;
            set
            {
                if (manualVariableSymbol == value)
                {
                    return;
                }

                manualVariableSymbol = value;
                OnPropertyChanged(nameof(ManualVariableSymbol));
            }
        }

        public string ApprovalCode { get; set; }
        public string PrimaryAccountNumber { get; set; }
        public string SequenceId { get; set; }
        public string PreauthorizationCode { get; set; }

        /// <summary>
        /// Only a successful terminal payment can be reversed.
        /// </summary>
        public bool IsPaymentReversible => PaymentTerminalStatus == PaymentTerminalStatusEnum.Success;

        public static GridDocumentPayment GetNewGridDocumentPayment(IDocumentWithMultiplePayments document,
            List<PaymentMethod> paymentMethods)
        {
            return GetNewGridDocumentPayment(document.Id, paymentMethods);
        }

        private static GridDocumentPayment GetNewGridDocumentPayment(Guid documentId, List<PaymentMethod> paymentMethods)
        {
            return new GridDocumentPayment
            {
                Id = Guid.NewGuid(),
                DocumentId = documentId,
                PaymentMethods = paymentMethods
            };
        }

        /// <summary>
        /// Copies a stored payment by a JSON round trip. The setters run during deserialization, so
        /// the change handling fires. Setting PaymentMethodId then loads the list from the service,
        /// because the passed list is attached only afterwards.
        /// </summary>
        public static GridDocumentPayment GetInstanceFromDocumentPayment(DocumentPayment documentPayment,
            List<PaymentMethod> paymentMethods)
        {
            var newGridDocumentPayment = JsonConvert.DeserializeObject<GridDocumentPayment>(
                JsonConvert.SerializeObject(documentPayment));
            newGridDocumentPayment.PaymentMethods = paymentMethods;
            return newGridDocumentPayment;
        }

        /// <summary>
        /// Sets the rate, amount and ticket value before PaymentType, so the recalculation that a
        /// type change triggers uses this method's values. If the type stays the same, no
        /// recalculation runs. A method without a Rate gets 1.
        /// </summary>
        private void SetFromPaymentMethod(PaymentMethod paymentMethod)
        {
            PaymentMethodId = paymentMethod.Id;
            PaymentMethodPhId = paymentMethod.PhId;
            ExchangeRate = paymentMethod.Rate ?? decimal.One;
            ExchangeRateAmount = paymentMethod.Amount;
            TicketValue = paymentMethod.TicketValue;
            PaymentType = paymentMethod.PaymentType;
            Name = paymentMethod.Name;
        }

        /// <summary>
        /// Derives AcceptedAmount from the CZK amount. Other types take it unchanged, and foreign
        /// currency goes through CalculationHelper with a missing rate amount counted as 1. Tickets
        /// are rounded up: 250 CZK with a ticket value of 100 gives Math.Ceiling(2.5) = 3. A
        /// missing ticket value counts as 1, and a zero ticket value makes the decimal division
        /// throw.
        /// </summary>
        private void CalculateAcceptedAmount()
        {
            var acceptedAmount = AcceptedAmountInCzk;
            if (PaymentType == PaymentType.foreignCurrency)
            {
                var exchangeRate = ExchangeRate;
                var exchangeRateAmount = ExchangeRateAmount ?? 1M;
                acceptedAmount = CalculationHelper.CalculateAmountInForeignCurrency(acceptedAmount, exchangeRate,
                    exchangeRateAmount);
            }
            else if (PaymentType == PaymentType.ticket)
            {
                decimal ticketValue = TicketValue ?? decimal.One;
                acceptedAmount = Math.Ceiling(acceptedAmount / ticketValue);
            }

            AcceptedAmount = acceptedAmount;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(PaymentMethodId))
            {
                PaymentMethods ??= ContainerProvider.Resolve<PaymentMethodService>().GetOrderedForSaleVoucher(true)
                    .ToList();
                // If no method matches, the other fields keep their current values.
                var paymentMethod = PaymentMethods.FirstOrDefaultByPaymentIdentifier(this);

                if (paymentMethod != null)
                {
                    SetFromPaymentMethod(paymentMethod);
                }
            }

            // Runs after the method's fields are copied, so listeners to PaymentMethodId already
            // see the new type and amounts.
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(PaymentType))
            {
                OnPropertyChanged(nameof(IsDecimalAcceptedAmountEnabled));
                // Recomputed from the unchanged CZK amount, so a change of type keeps the CZK
                // value and converts the accepted amount.
                CalculateAcceptedAmount();
                OnPropertyChanged(nameof(IsAcceptedAmountInCzkVisible));
            }
            else if (propertyName == nameof(AcceptedAmountInCzk))
            {
                if (!AcceptedAmountInCzkIsCalculatedPrimarily)
                {
                    CalculateAcceptedAmount();
                }

                OnPropertyChanged(nameof(AcceptedInCzk));
            }
            else if (propertyName == nameof(AcceptedAmount))
            {
                // The flag is set around the helper call so the CZK change it causes is not
                // converted back into AcceptedAmount.
                AcceptedAmountInCzkIsCalculatedPrimarily = true;
                DocumentPaymentHelper.CalculateAcceptedAmountInCzk(this);
                AcceptedAmountInCzkIsCalculatedPrimarily = false;

                OnPropertyChanged(nameof(Accepted));
            }
            else if (propertyName == nameof(PaymentTerminalStatus))
            {
                // Re-announces the properties derived from the terminal status so bound views read
                // them again.
                OnPropertyChanged(nameof(IsPaymentBlockedByTerminal));
                OnPropertyChanged(nameof(IsPaymentReversible));
                OnPropertyChanged(nameof(IsManualPaymentTerminalFinishEnabled));
            }
        }
    }
}
