namespace Velsara.Print.DataTypes
{
   /// <summary>
   /// Totals split by VAT rate for documents that may use reverse charge.
   /// </summary>
   public class SumItemWithReverseCharge
   {
      /// <summary>
      /// True if reverse charge is enabled for this item; otherwise:false
      /// </summary>
      public bool ReverseCharge { get; set; }

      /// <summary>
      /// Amount to pay with a high VAT rate
      /// </summary>
      public decimal PriceHigh { get; set; }

      /// <summary>
      /// Amount to pay with a low VAT rate
      /// </summary>
      public decimal PriceLow { get; set; }

      /// <summary>
      /// Amount to pay with a third VAT rate
      /// </summary>
      public decimal PriceThird { get; set; }
   }
}
