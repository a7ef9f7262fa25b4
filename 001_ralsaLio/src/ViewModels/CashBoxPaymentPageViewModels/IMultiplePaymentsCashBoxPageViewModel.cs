/*
 * View-model contract for a cash box page with several payments: a settable collection of grid
 * payments and a command that receives the selected payment.
 */
using System.Collections.ObjectModel;
using ralsaLio.Models;
using Prism.Commands;

namespace ralsaLio.ViewModels.CashBoxPaymentPageViewModels
{
    public interface IMultiplePaymentsCashBoxPageViewModel
    {
        ObservableCollection<GridDocumentPayment> DocumentPayments { get; set; }

        /// <summary>
        /// The menu item selected command.
        /// </summary>
        DelegateCommand<GridDocumentPayment> SelectPaymentCommand { get; }
    }
}
