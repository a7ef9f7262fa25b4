/*
 * Specialises the shared deposit-or-withdrawal voucher manager for withdrawals by supplying the
 * document name. That name is the localised CashWithdrawalNumber resource, and the document
 * argument is ignored.
 */
using Velsara.Print.Models.Documents;
using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Managers
{
   public class SaleVoucherWithdrawalPrintManager<TPrintableSaleVoucher> : SaleVoucherDepositOrWithdrawalPrintManagerBase<TPrintableSaleVoucher>
      where TPrintableSaleVoucher : PrintableSaleVoucher, IPrintableSaleVoucher
   {
      protected override string GetDocumentName(TPrintableSaleVoucher document)
      {
         return GetLocalizedString(nameof(Resources.ReceiptReportStrings.CashWithdrawalNumber));
      }
   }
}
