using Velsara.Pdf.Providers.CustomerAndSupplier;

namespace Velsara.Pdf.Components.CustomerAndSupplier
{
    /// <summary>
    /// Data for the customer and supplier block of a document.
    /// </summary>
    public class CustomerAndSupplierModel
    {
        public SupplierModel SupplierModel { get; set; }

        public CustomerModel CustomerModel { get; set; }

        public BankAccountModel BankAccountModel { get; set; }

        public string SymVar { get; set; }

        public string SymConst { get; set; }

        /// <summary>
        /// True prints the payment symbols at the top right; false prints the date the report was
        /// made instead.
        /// </summary>
        public bool ShowDocumentNumbersSection { get; set; }
    }
}
