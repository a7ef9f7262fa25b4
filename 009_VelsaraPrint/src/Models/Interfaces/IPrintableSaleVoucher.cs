namespace Velsara.Print.Models.Interfaces
{
   /// <summary>
   /// Sale vouchers (sales, cash deposits and withdrawals) that the sale voucher print managers
   /// take.
   /// </summary>
   public interface IPrintableSaleVoucher
   {
   }
}
