using Velsara.Print.DataTypes;
using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - cash transaction
    /// </summary>
    public class PrintableCashTransaction : PrintableAccountableDocument, IPrintableDocumentReverseChargeSupport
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
