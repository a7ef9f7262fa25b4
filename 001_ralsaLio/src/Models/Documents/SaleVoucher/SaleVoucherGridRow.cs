/*
 * A grid row for sale vouchers that carries EET status, payment terminal status and a busy flag
 * for display. EetStatus and PaymentTerminalStatus raise notifications only when their value
 * changes. IsBusy raises a notification on every assignment. SaleVoucherType raises no
 * notification at all.
 */
using Velsara.Terminals.Enums;
using ralsaLio.Constants;
using ralsaLio.Eet;

namespace ralsaLio.Models.Documents.SaleVoucher
{
    public class SaleVoucherGridRow : DocumentGridRowBase
    {
        DocumentEetStatusEnum eetStatus;
        PaymentTerminalStatusEnum paymentTerminalStatus;
        bool isBusy;

        public DocumentEetStatusEnum EetStatus
        {
            get
            {
                return eetStatus;
            }
            set
            {
                // Returning early on an equal value stops redundant change notifications to the
                // bound view.
                if (eetStatus == value)
                {
                    return;
                }
                eetStatus = value;
                OnPropertyChanged(nameof(EetStatus));
            }
        }

        /// <summary>
        /// Changes to this property are not announced, so a bound view will not refresh on its own
        /// after a change.
        /// </summary>
        public SaleVoucherType SaleVoucherType { get; set; }

        public PaymentTerminalStatusEnum PaymentTerminalStatus
        {
            get => paymentTerminalStatus;
            set
            {
                if (paymentTerminalStatus != value)
                {
                    paymentTerminalStatus = value;
                    OnPropertyChanged(nameof(PaymentTerminalStatus));
                }
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                // There is no equality check here, so assigning the same value still notifies
                // listeners.
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public SaleVoucherGridRow()
        {
        }
    }
}
