/*
 * Holds the supplier's printed details as plain settable strings, plus logo and stamp images of
 * the ImageSupport type; no property is checked, formatted or derived.
 */
using Velsara.Common.Types.Sized;

namespace Velsara.Pdf.Providers.CustomerAndSupplier
{
    /// <summary>
    /// The supplier (own company) as printed on documents.
    /// </summary>
    public class SupplierModel
    {
        public string CompanyName { get; set; }

        public string Street { get; set; }

        /// <summary>
        /// The house number is kept apart from Street here, while CustomerModel has only Street.
        /// </summary>
        public string StreetNumber { get; set; }

        public string ZIP { get; set; }

        public string City { get; set; }

        public string IC { get; set; }

        public string DIC { get; set; }

        public string ICDPH { get; set; }

        public string Phone { get; set; }

        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public string Web { get; set; }

        public ImageSupport Logo { get; set; }

        public ImageSupport Stamp { get; set; }
    }
}
