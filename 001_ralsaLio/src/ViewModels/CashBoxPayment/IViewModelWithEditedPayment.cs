/*
 * Describes editing one document payment: the edited payment, offered payment methods, flags for
 * multiple payments and single-payment mode, and save, delete and reverse commands that each take
 * the payment.
 */
using System.Collections.Generic;
using ralsaLio.Models;
using Prism.Commands;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    public interface IViewModelWithEditedPayment
    {
        GridDocumentPayment EditedPayment { get; set; }
        List<PaymentMethod> OfferedPaymentMethods { get; }
        bool ExistsMorePayments { get; }
        bool SingleDocumentPaymentMode { get; set; }
        DelegateCommand<GridDocumentPayment> SavePaymentCommand { get; }
        DelegateCommand<GridDocumentPayment> DeletePaymentCommand { get; }
        DelegateCommand<GridDocumentPayment> ReversePaymentCommand { get; }
    }
}
