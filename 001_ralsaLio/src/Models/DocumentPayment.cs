/*
 * Stores one payment of a document in the company database, adding the exchange rate, ticket
 * value, CZK amount, terminal status and variable symbol to the shared payment fields. Each
 * notifying setter assigns the value and raises a change event only when the new value differs, so
 * assigning the same value again stays silent. BankAccountPhIds is a plain property that raises no
 * notification.
 */
using System;
using Velsara.Terminals.Enums;
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(DocumentPayment))]
    public class DocumentPayment : DocumentPaymentBase
    {
        private decimal exchangeRate;
        private decimal? exchangeRateAmount;
        private decimal? ticketValue;
        private decimal acceptedAmountInCzk;
        private PaymentTerminalStatusEnum paymentTerminalStatus;
        private string variableSymbol;

        public Guid DocumentId { get; set; }

        public decimal ExchangeRate
        {
            get => exchangeRate;
            set
            {
                if (exchangeRate != value)
                {
                    exchangeRate = value;
                    OnPropertyChanged(nameof(ExchangeRate));
                }
            }
        }

        /// <summary>
        /// The nullable comparison treats null and 0 as different values, so switching between them
        /// raises the event.
        /// </summary>
        public decimal? ExchangeRateAmount
        {
            get => exchangeRateAmount;
            set
            {
                if (exchangeRateAmount != value)
                {
                    exchangeRateAmount = value;
                    OnPropertyChanged(nameof(ExchangeRateAmount));
                }
            }
        }

        /// <summary>
        /// Also nullable: a change from null to a value, or back to null, counts as a change.
        /// </summary>
        public decimal? TicketValue
        {
            get => ticketValue;
            set
            {
                if (ticketValue != value)
                {
                    ticketValue = value;
                    OnPropertyChanged(nameof(TicketValue));
                }
            }
        }

        public decimal AcceptedAmountInCzk
        {
            get => acceptedAmountInCzk;
            set
            {
                if (acceptedAmountInCzk != value)
                {
                    acceptedAmountInCzk = value;
                    OnPropertyChanged(nameof(AcceptedAmountInCzk));
                }
            }
        }

        /// <summary>
        /// Uses an early return rather than a nested if, with the same effect: an equal status
        /// raises nothing.
        /// </summary>
        public PaymentTerminalStatusEnum PaymentTerminalStatus
        {
            get => paymentTerminalStatus;
            set
            {
                if (paymentTerminalStatus == value)
                {
                    return;
                }

                paymentTerminalStatus = value;
                OnPropertyChanged(nameof(PaymentTerminalStatus));
            }
        }

        /// <summary>
        /// The 20-character limit is a column attribute for the database mapping; the setter itself
        /// accepts any length.
        /// </summary>
        [MaxLength(20)]
        public string VariableSymbol
        {
            get => variableSymbol;
            set
            {
                if (variableSymbol != value)
                {
                    variableSymbol = value;
                    OnPropertyChanged(nameof(VariableSymbol));
                }
            }
        }

        /// <summary>
        /// Limited to four characters in the column, and a change to it notifies no listener.
        /// </summary>
        [MaxLength(4)]
        public string BankAccountPhIds { get; set; }
    }
}
