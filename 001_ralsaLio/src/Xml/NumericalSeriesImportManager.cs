/*
 * Imports numerical series from a single non-paged XML document through the base import pipeline.
 * Each series header element is parsed into a NumericalSeries with its document type, prefix, next
 * number, period, validity dates and cash account. On save, the next number never drops below the
 * one already stored for the same PhId and prefix. Unknown agendas or document types throw, which
 * marks that entity failed. A test company can also receive series from bundled resources through
 * ImportMissingNumericalSeriesToTestingCompany.
 */
using ralsaLio.Database;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Resources;
using ralsaLio.Models;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Xml
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class NumericalSeriesImportManager : ImportManagerBase<NumericalSeries>
    {
        protected override AgendaType AgendaType => AgendaType.NumericalSeries;
        protected override XName ResponsePackSubRootElementName => NumericalSeriesXmlName.LstNumericSeries;
        protected override string PhExportAgendaName => "CRady";
        protected override bool IsPagedXml => false;
        protected override string ProgressMessage => Strings.SynchronizationOfNumericalSeries;
        protected NumericalSeriesRepository NumericalSeriesRepository { get; }

        public NumericalSeriesImportManager() : base(ContainerProvider.Resolve<NumericalSeriesRepository>())
        {
            // The repository is also kept as its concrete type for the active-series lookup used
            // when the number cannot be parsed.
            NumericalSeriesRepository = Repository as NumericalSeriesRepository;
        }       

        protected override Task<NumericalSeries> SaveEntity(ImportEntity<NumericalSeries> importedEntity)
        {
            // Only non-deleted stored series are looked at.
            var numericalSeries = Repository.GetQuery(DeletedRecord.Without)
                .FirstOrDefault(i => i.PhId == importedEntity.Entity.PhId);

            // Example: stored NextNumber 57 and imported 50 with the same prefix saves 57; with a
            // different prefix the imported 50 is kept.
            if (numericalSeries != null && numericalSeries.Prefix == importedEntity.Entity.Prefix)
            {
                importedEntity.Entity.NextNumber = Math.Max(numericalSeries.NextNumber, importedEntity.Entity.NextNumber);
            }

            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<NumericalSeries> importedEntity)
        {
            var entity = importedEntity.Entity;

            var numericalSeriesHeader = element.Element(NumericalSeriesXmlName.NmsNumericalSeriesHeader);

            if (numericalSeriesHeader == null)
            {
                throw new Exception("Error when parsing XmlNumericalSerie, numericalSerieHeader element not found");
            }

            var stringNumber = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsNumber);
            var stringTopNumber = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsTopNumber);

            // This must run before the number fallback below, which looks up the active series by
            // this document type.
            DetermineDocumentType(numericalSeriesHeader, entity);

            // A missing or unparsable number falls back to the next number of the series active
            // today for the same document type, or to 1 when there is none.
            if (!int.TryParse(stringNumber, out int number))
            {
                number = NumericalSeriesRepository
                    .GetActiveNumericalSerie(DateTime.Today, entity.DocumentType)?
                    .NextNumber ?? 1;
            }

            entity.Prefix = (string) numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsPrefix);            
            int numberValue = 0;
            
            // The top number is parsed only when it has at least five characters. The prefix is
            // removed first, so "AB0042" with prefix "AB" gives 42. Convert throws on a
            // non-numeric remainder, which marks the entity failed.
            if (!String.IsNullOrEmpty(stringTopNumber) && stringTopNumber.Length >= 5 )
            {
                numberValue = Convert.ToInt32(String.IsNullOrEmpty(entity.Prefix) ? stringTopNumber : stringTopNumber.Replace(entity.Prefix,""));
            }

            // A fresh Id; the base consumer replaces it with the stored Id when a series with this
            // PhId already exists.
            entity.Id = Guid.NewGuid();
            // The explicit cast throws when the id element is missing, and that marks the entity
            // failed.
            entity.PhId = (int) numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsId);
            entity.Number = stringNumber;
            // Example: number "40" and top number "AB0042" with prefix "AB" give Max(40, 42 + 1) =
            // 43; with no usable top number the value stays 40.
            entity.NextNumber = Math.Max(number, numberValue + 1);            
            entity.Name = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsName);

            var period = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsPeriod);
            entity.Period = GetPeriodForNumericalSeries(period);

            entity.Year = (int?)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsYear);
            var periodAccountUnit = numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsPeriodAccountUnit);

            if (periodAccountUnit != null)
            {
                entity.DateFrom = (DateTime?)periodAccountUnit.Element(NumericalSeriesXmlName.NmsDateFrom);
                entity.DateTo = ((DateTime?)periodAccountUnit.Element(NumericalSeriesXmlName.NmsDateTill)).GetLastTimeOfDay();
            }

            var cashBox = numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsCashBox);

            if (cashBox != null)
            {
                entity.CashAccountId = (int?)cashBox.Element(CommonXmlName.TypId);
                entity.CashAccountName = (string)cashBox.Element(CommonXmlName.TypIds);
            }
        }

        private void DetermineDocumentType(XContainer numericalSeriesHeader, NumericalSeries numericalSeries)
        {
            numericalSeries.DocumentType = GetDocumentType(numericalSeriesHeader);
        }

        /// <summary>
        /// Returns 0 when the header is missing. The base class calls this only for paging, which
        /// this non-paged import never does.
        /// </summary>
        protected override int ParsePhIdFromElement(XElement element)
        {
            var numericalSeriesHeader = element.Element(NumericalSeriesXmlName.NmsNumericalSeriesHeader);
            if (numericalSeriesHeader == null)
            {
                return 0;
            }

            return (int) numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsId);
        }

        private NumericalSeriesDocumentType GetDocumentType(XContainer numericalSeriesHeader)
        {
            var agenda = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsAgenda);
            // Any other agenda, a missing one included, throws, and the base parser turns that
            // into a failed entity.
            switch (agenda)
            {
                case "prodejky":
                    // Rada prodejek se podrobněji rozlišuje podle typu prodejky
                    var agendaType = (string)numericalSeriesHeader.Element(NumericalSeriesXmlName.NmsDocumentType);
                    return GetDocumentTypeForSaleVoucher(agendaType);

                case "vydejky":
                    return NumericalSeriesDocumentType.IssueSlip;

                default:
                    throw new NotImplementedException($"Unsupported numerical series agenda with value {agenda}.");
            }
        }

        private NumericalSeriesDocumentType GetDocumentTypeForSaleVoucher(string documentType)
        {
            // Unlisted or missing sale voucher types throw as well.
            switch (documentType)
            {
                case "prodejky_vklad":
                    return NumericalSeriesDocumentType.Deposit;

                case "prodejky_vyber":
                    return NumericalSeriesDocumentType.Withdrawal;

                case "prodejky_prodejka":
                    return NumericalSeriesDocumentType.SaleVoucher;

                default:
                    throw new NotImplementedException($"Unsupported numerical series document type with value {documentType}.");
            }
        }

        private int GetPeriodForNumericalSeries(string period)
        {
            // Only "yearlong" maps to 1; any other or missing value gives 0.
            return period == "yearlong" ? 1 : 0;
        }

        /// <summary>
        /// Parses and saves the bundled test XML against the currently stored IDs, without marking
        /// missing series deleted or updating the result counts.
        /// </summary>
        public Task ImportMissingNumericalSeriesToTestingCompany()
        {
            return ProcessImportEntitiesParallel(ContainerProvider.Resolve<NumericalSeriesRepository>().GetIdPhIdHoldersOfAllEntities(),
                GetXmlsForTestingCompany());
        }
    }
}
