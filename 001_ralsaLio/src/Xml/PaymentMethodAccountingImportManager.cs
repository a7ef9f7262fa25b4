/*
 * Imports accounting assignments for payment methods from the non-paged "PHzauc" agenda response.
 * It keeps only records whose accounting destination is "otherReceivables" and whose payment
 * method and bank account both match local rows by external PhId. The base class drives the import
 * and calls ParsePhIdFromElement, ParseEntityProperties and SaveEntity in turn. A record is
 * dropped from saving by setting importedEntity.Entity to null. The two lookup lists of local ids
 * are loaded lazily, once per manager instance, and reused for every parsed element.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ralsaLio.Xml
{
    public class PaymentMethodAccountingImportManager : ImportManagerBase<PaymentMethodAccounting>
    {
        /// <summary>
        /// Serializes the repository loads behind the two lazily filled lookup lists below.
        /// </summary>
        private readonly object dbLock = new object();

        /// <summary>
        /// Pairs of local Id and external PhId; null until the matching property is first read.
        /// </summary>
        private List<IdPhIdHolder> paymentMethodIdsAndPhIds;
        private List<IdPhIdHolder> bankAccountIdsAndPhIds;

        protected override XName ResponsePackSubRootElementName => PaymentMethodAccountingXmlName.LstAccountingFormOfPayment;

        protected override string PhExportAgendaName => "PHzauc";

        protected override bool IsPagedXml => false;

        protected override string ProgressMessage => Strings.SynchronizationOfPaymentMethodAccounting;

        protected override AgendaType AgendaType => AgendaType.PaymentMethodAccounting;
        /// <summary>
        /// Version threshold for this agenda; the older-version case is handled by
        /// ResolveOlderThanRequiredPohodaVersion below.
        /// </summary>
        protected override int? RequiredPohodaVersion => 12200;

        /// <summary>
        /// Loaded on first access and then reused, so rows added to the repository afterwards are
        /// not seen by this manager instance.
        /// </summary>
        public List<IdPhIdHolder> PaymentMethodIdsAndPhIds
        {
            get
            {
                if (paymentMethodIdsAndPhIds == null)
                {
                    lock (dbLock)
                    {
                        paymentMethodIdsAndPhIds = ContainerProvider.Resolve<PaymentMethodRepository>().GetPaymentMethodIdsAndPhIds();
                    }
                }

                return paymentMethodIdsAndPhIds;
            }
        }

        public List<IdPhIdHolder> BankAccountIdsAndPhIds
        {
            get
            {
                if (bankAccountIdsAndPhIds == null)
                {
                    lock (dbLock)
                    {
                        // ToList copies the repository sequence into the List the property
                        // exposes, so later lookups scan memory instead of querying again.
                        bankAccountIdsAndPhIds = ContainerProvider.Resolve<BankAccountRepository>().GetBankAccountIdsAndPhIds().ToList();
                    }
                }

                return bankAccountIdsAndPhIds;
            }
        }

        public PaymentMethodAccountingImportManager() : base(ContainerProvider.Resolve<PaymentMethodAccountingRepository>())
        {

        }

        protected override Task<PaymentMethodAccounting> SaveEntity(ImportEntity<PaymentMethodAccounting> importedEntity)
        {
            // InsertOrUpdate runs synchronously; Task.FromResult wraps it to satisfy the
            // asynchronous override.
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        /// <summary>
        /// Steps run in this order: header check (throws if missing), destination filter, new Id
        /// and PhId, payment method lookup, bank account lookup, optional centre. Each filter that
        /// fails nulls the entity and returns early, leaving the later fields unset. Example:
        /// destination "otherReceivables", paymentType typId 5 matching a local payment method,
        /// account typId 7 matching no bank account: the entity ends as null.
        /// </summary>
        protected override void ParseEntityProperties(XElement element, ImportEntity<PaymentMethodAccounting> importedEntity)
        {
            var paymentMethodAccounting = importedEntity.Entity;

            var accountingFormOfPaymentHeader = element.Element(PaymentMethodAccountingXmlName.AfpAccountingFormOfPaymentHeader);

            if (accountingFormOfPaymentHeader == null)
            {
                throw new Exception("Error when parsing PaymentMethodAccounting, accountingFormOfPaymentHeader element not found.");

            }

            var accountingDestination = (string)accountingFormOfPaymentHeader.Element(PaymentMethodAccountingXmlName.AfpAccountingDestination);

            // The comparison is exact and case-sensitive; a missing destination element casts to
            // null and is filtered out as well.
            if (accountingDestination != "otherReceivables")
            {
                importedEntity.Entity = null;
                return;
            }

            // A new Guid is generated on every parse; whether a stored row keeps its old Id is up
            // to InsertOrUpdate.
            paymentMethodAccounting.Id = Guid.NewGuid();
            // The explicit int cast throws when the id element is missing or not an integer.
            paymentMethodAccounting.PhId = (int)accountingFormOfPaymentHeader.Element(PaymentMethodAccountingXmlName.AfpId);

            var paymentMethodElement = accountingFormOfPaymentHeader.Element(PaymentMethodAccountingXmlName.AfpPaymentType);

            if (paymentMethodElement != null)
            {
                var paymentMethodTypIdElement = paymentMethodElement.Element(CommonXmlName.TypId);

                if (paymentMethodTypIdElement != null)
                {
                    var paymentMethodPhId = (int)paymentMethodTypIdElement;
                    // If several local rows share a PhId, FirstOrDefault takes the first; ?.Id
                    // yields null when none matches.
                    var paymentMethodId = PaymentMethodIdsAndPhIds.FirstOrDefault(x => x.PhId == paymentMethodPhId)?.Id;

                    if (paymentMethodId != null)
                    {
                        paymentMethodAccounting.PaymentMethodId = (Guid)paymentMethodId;
                    }
                }
            }

            // Unless the entity arrived with a payment method already set, Guid.Empty here means
            // the paymentType element, its typId or the local match was missing.
            if (paymentMethodAccounting.PaymentMethodId.Equals(Guid.Empty))
            {
                importedEntity.Entity = null;
                return;
            }

            var accountElement = accountingFormOfPaymentHeader.Element(PaymentMethodAccountingXmlName.AfpAccount);

            if (accountElement != null)
            {

                var accountTypIdElement = accountElement.Element(CommonXmlName.TypId);

                if (accountTypIdElement != null)
                {
                    var accountPhId = (int)accountTypIdElement;
                    var accountId = BankAccountIdsAndPhIds.FirstOrDefault(x => x.PhId == accountPhId)?.Id;

                    if (accountId != null)
                    {
                        paymentMethodAccounting.BankAccountId = (Guid)accountId;
                    }
                }
            }

            // The same rule applies to the bank account: with no match assigned above, the record
            // is dropped.
            if (paymentMethodAccounting.BankAccountId.Equals(Guid.Empty))
            {
                importedEntity.Entity = null;
                return;
            }

            var centerElement = accountingFormOfPaymentHeader.Element(PaymentMethodAccountingXmlName.AfpCentre);

            if (centerElement != null)
            {
                // A centre element without a typId child throws on the cast; with no centre
                // element, Centre keeps its previous value.
                paymentMethodAccounting.Centre = (int)centerElement.Element(CommonXmlName.TypId);
            }
        }

        /// <summary>
        /// Returns 0 when the header is missing; a header without an id element throws on the cast.
        /// </summary>
        protected override int ParsePhIdFromElement(XElement element)
        {
            var phIdElement = element.Element(PaymentMethodAccountingXmlName.AfpAccountingFormOfPaymentHeader);

            if (phIdElement == null)
            {
                return 0;
            }

            return (int)phIdElement.Element(PaymentMethodAccountingXmlName.AfpId);
        }

        /// <summary>
        /// Runs the base handling first and then always throws, so this agenda never continues on
        /// an older version.
        /// </summary>
        protected override void ResolveOlderThanRequiredPohodaVersion()
        {
            base.ResolveOlderThanRequiredPohodaVersion();

            throw new OldPohodaSynchronizationException();
        }
    }
}
