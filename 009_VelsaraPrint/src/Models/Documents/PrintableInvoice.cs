using Velsara.Print.DataTypes;
using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - invoice
    /// </summary>
    public class PrintableInvoice : PrintableDocumentWithLiquidations, IPrintableDocumentReverseChargeSupport
    {
        /// <summary>
        /// Tax date.
        /// </summary>
        public System.DateTime? DateTax { get; set; }
        /// <summary>
        /// Information for document with reverse charge.
        /// </summary>
        public SumItemWithReverseCharge SumItemWithReverseCharge { get; set; }
    }
}
