using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Xml.ResponseManagers.Documents;

namespace ralsaLio.Xml.ExportManagers.Documents
{
    /// <inheritdoc />
    public class SaleVoucherExportManager : DocumentExportManagerBase<Document, DocumentItem, SaleVoucherRepository, SaleVoucherResponseManager>
    {
        // Properties
        #region Properties

        /// <inheritdoc />
        protected override AgendaType AgendaType => AgendaType.Document;

        /// <inheritdoc />
        protected override string ProgressMessage => Strings.SynchronizationOfSaleVouchers;

        #endregion
    }
}
