/*
 * Defines a full synchronization run. It may first export the address book, then exports sale
 * vouchers and issue slips, may export accounting, imports the company, and ends with every import
 * agenda of the base class. Each export queries its repository for records awaiting sync and hands
 * them to an export manager. An empty query returns an empty result detail for that agenda instead
 * of exporting. The sale-voucher list is loaded once per instance and shared by the document and
 * accounting steps, so both export the same snapshot.
 */
using System.Threading.Tasks;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Xml.ExportManagers.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using Document = ralsaLio.Models.Documents.SaleVoucher.Document;
using System.Linq;
using System.Collections.Generic;
using ralsaLio.Database;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Constants.Xml;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.Xml
{
    public class PhSyncManager : PhSyncManagerBase
    {
        /// <summary>
        /// False makes every import manager started by the base class perform unit identification.
        /// </summary>
        protected override bool IsUnitIdentificationSkipped => false;

        private List<Document> documentsToSynchronization;
        /// <summary>
        /// Has no lock; this is sufficient because the base awaits each agenda in turn, so the
        /// document and accounting steps never read it concurrently.
        /// </summary>
        private List<Document> DocumentsToSynchronization
        {
            get
            {
                if (documentsToSynchronization == null)
                {
                    var documentsRepository = ContainerProvider.Resolve<SaleVoucherRepository>();

                    documentsToSynchronization = documentsRepository.GetAllForPhSync().ToList();
                }

                return documentsToSynchronization;
            }
        }

        /// <summary>
        /// Steps run in list order, and a failing step stops the ones after it. With both settings
        /// on, the list holds 5 steps here plus the base's 11, 16 in all. With both off, it holds 3
        /// plus 11, 14 in all. The base list adds its own address book import after this class's
        /// optional address book export.
        /// </summary>
        protected override List<SynchronizeAgendaContainer> GetAgendasToSynchronization()
        {
            var result = new List<SynchronizeAgendaContainer>();

            if (CompanyCacheProvider.Settings.CreateCustomerSecured)
            {
                result.Add(new SynchronizeAgendaContainer(SynchronizeAddressBook, SynchronizationExceptionType.AdressBook));
            }

            result.Add(new SynchronizeAgendaContainer(SynchronizeDocuments, SynchronizationExceptionType.Document));
            result.Add(new SynchronizeAgendaContainer(SynchronizeIssueSlips, SynchronizationExceptionType.IssueSlip));

            if (CompanyCacheProvider.Settings.CreateCashRegisterDocSecured)
            {
                result.Add(new SynchronizeAgendaContainer(SynchronizeAccounting, SynchronizationExceptionType.Accounting));
            }

            result.Add(new SynchronizeAgendaContainer(SynchronizeCompany, SynchronizationExceptionType.Company));
            result.AddRange(base.GetAgendasToSynchronization());

            return result;
        }

        /// <summary>
        /// With no pending vouchers, returns an empty detail typed Document rather than starting an
        /// export.
        /// </summary>
        private async Task<SynchronizationResultDetail> SynchronizeDocuments()
        {
            if (DocumentsToSynchronization.Any())
            {
                var exportManager = new SaleVoucherExportManager();
                return await exportManager.ProcessServerExportAsync(this.SynchronizationInfo, DocumentsToSynchronization, ProgressMessage);
            }
            else
            {
                return new SynchronizationResultDetail(AgendaType.Document);
            }
        }

        /// <summary>
        /// Unlike the vouchers, issue slips are queried fresh on each call and are not cached.
        /// </summary>
        private async Task<SynchronizationResultDetail> SynchronizeIssueSlips()
        {
            var issueSlipRepository = ContainerProvider.Resolve<IssueSlipRepository>();
            var issueSlipsToSynchronize = issueSlipRepository.GetAllForPhSync().ToList();

            if (issueSlipsToSynchronize.Any())
            {
                var exportManager = new IssueSlipExportManager();
                return await exportManager.ProcessServerExportAsync(this.SynchronizationInfo, issueSlipsToSynchronize, ProgressMessage);
            }
            else
            {
                return new SynchronizationResultDetail(AgendaType.IssueSlip);
            }
        }

        /// <summary>
        /// Exports the same cached vouchers as SynchronizeDocuments; the AccountDayByDaySecured
        /// setting is handed to the export manager's constructor.
        /// </summary>
        private async Task<SynchronizationResultDetail> SynchronizeAccounting()
        {
            if (DocumentsToSynchronization.Any())
            {
                var exportManager = new AccountingExportManager(CompanyCacheProvider.Settings.AccountDayByDaySecured);
                return await exportManager.ProcessServerExportAsync(this.SynchronizationInfo, DocumentsToSynchronization, ProgressMessage);
            }
            else
            {
                return new SynchronizationResultDetail(AgendaType.Accounting);
            }
        }

        /// <summary>
        /// This private method exports pending partners and is separate from the base class's
        /// private import method of the same name.
        /// </summary>
        private async Task<SynchronizationResultDetail> SynchronizeAddressBook()
        {
            var businessPartnerRepository = ContainerProvider.Resolve<BusinessPartnerRepository>();

            var businessPartnersToSynchronize = businessPartnerRepository.GetBusinessPartnersToSynchronize();

            if (businessPartnersToSynchronize.Count == 0)
            {
                return new SynchronizationResultDetail(AgendaType.AddressBook);
            }

            var exportManager = new AddressBookExportManager();
            return await exportManager.ProcessServerExportAsync(this.SynchronizationInfo, businessPartnersToSynchronize, ProgressMessage);
        }
    }
}
