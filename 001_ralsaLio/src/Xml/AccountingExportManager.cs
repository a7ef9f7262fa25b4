/*
 * Exports sale-voucher documents to the accounting agenda, reports progress under the accounting
 * message and hands replies to AccountingResponseManagerHelper. The day-by-day flag is fixed at
 * construction and passed through to the serializer.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Xml.SerializationServices.Documents;

namespace ralsaLio.Xml
{
    public class AccountingExportManager : ExportManagerBase<Document, SaleVoucherRepository, AccountingResponseManagerHelper>
    {
        protected override string ProgressMessage => Resources.Strings.AccountingOfSaleVouchers;

        protected override AgendaType AgendaType => AgendaType.Accounting;

        private bool AccountingDayByDay { get; }

        public AccountingExportManager(bool accountingDayByDay)
        {
            AccountingDayByDay = accountingDayByDay;
        }

        /// <summary>
        /// The whole list goes into a single XDocument stamped with the next synchronization
        /// number; the serializer is resolved from the container on every call.
        /// </summary>
        protected override List<XDocument> GetEntityXml(List<Document> entityList)
        {
            return new List<XDocument>
            {
                ContainerProvider.Resolve<ISaleVoucherXmlSerializationService>().GetXmlAccounting(entityList, SynchronizationInfo.NextSynchronizationNumber, AccountingDayByDay)
            };
        }
    }
}
