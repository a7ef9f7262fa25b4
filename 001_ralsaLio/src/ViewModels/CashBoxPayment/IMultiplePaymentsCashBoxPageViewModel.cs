/*
 * Exposes an observable list of document payments and a command that takes the payment to select.
 */
using System.Collections.ObjectModel;
using ralsaLio.Models;
using Prism.Commands;

namespace ralsaLio.ViewModels.CashBoxPayment
{
    public interface IMultiplePaymentsCashBoxPageViewModel
    {
        ObservableCollection<GridDocumentPayment> DocumentPayments { get; set; }

        DelegateCommand<GridDocumentPayment> SelectPaymentCommand { get; }
    }
}
