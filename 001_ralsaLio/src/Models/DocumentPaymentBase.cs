/*
 * Base for payment records that holds the payment method's Guid and numeric id, the payment type,
 * the accepted amount and a note. Each setter raises the inherited OnPropertyChanged only when the
 * value actually changes. A subclass that overrides OnPropertyChanged therefore sees every real
 * change to these fields and can derive other values from them.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Models
{
    public class DocumentPaymentBase : EntityBase, IPaymentIdentifier
    {
        private Guid? paymentMethodId;
        private int? paymentMethodPhId;
        private PaymentType paymentType;
        private decimal acceptedAmount;
        private string note;

        /// <summary>
        /// Compared with ==, so setting the same Guid, or null again, returns early without any
        /// notification.
        /// </summary>
        public Guid? PaymentMethodId
        {
            get => paymentMethodId;
            set
            {
                if (paymentMethodId == value)
                {
                    return;
                }

                paymentMethodId = value;
                OnPropertyChanged(nameof(PaymentMethodId));
            }
        }

        /// <summary>
        /// Kept next to PaymentMethodId; the two are set independently, and neither setter updates
        /// the other.
        /// </summary>
        public int? PaymentMethodPhId
        {
            get => paymentMethodPhId;
            set
            {
                if (paymentMethodPhId != value)
                {
                    paymentMethodPhId = value;
                    OnPropertyChanged(nameof(PaymentMethodPhId));
                }
            }
        }

        public PaymentType PaymentType
        {
            get => paymentType;
            set
            {
                if (paymentType != value)
                {
                    paymentType = value;
                    OnPropertyChanged(nameof(PaymentType));
                }
            }
        }

        /// <summary>
        /// A change here is the hook that subclasses use to recompute dependent amounts.
        /// </summary>
        public decimal AcceptedAmount
        {
            get => acceptedAmount;
            set
            {
                if (acceptedAmount != value)
                {
                    acceptedAmount = value;
                    OnPropertyChanged(nameof(AcceptedAmount));
                }
            }
        }

        /// <summary>
        /// The 255-character limit applies to the database column; the setter does not check
        /// length.
        /// </summary>
        [SQLite.MaxLength(255)]
        public string Note
        {
            get => note;
            set
            {
                if (note != value)
                {
                    note = value;
                    OnPropertyChanged(nameof(Note));
                }
            }
        }
    }
}
