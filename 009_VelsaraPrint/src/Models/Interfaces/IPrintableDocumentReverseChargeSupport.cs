/*
 * Lets a printable document expose its reverse-charge sums for printing.
 */
using Velsara.Print.DataTypes;

namespace Velsara.Print.Models.Interfaces
{
   public interface IPrintableDocumentReverseChargeSupport
   {
      SumItemWithReverseCharge SumItemWithReverseCharge { get; set; }
   }
}
