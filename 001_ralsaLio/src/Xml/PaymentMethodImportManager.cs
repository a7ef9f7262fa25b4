/*
 * Imports payment methods from the non-paged "FormUh" agenda and maps each payment header onto a
 * PaymentMethod entity. Each entity is saved through the repository's InsertOrUpdate. The base
 * class drives parsing, saving and the post-import hook. After the base post-import work, a
 * message is added to the synchronization result when the company has no default sale-voucher
 * payment method. PaymentMethodAccountingImportManager later matches its records against these
 * rows by PhId, which is why PhSyncManagerBase lists this agenda before the accounting one.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Utils;
using System.Xml.Linq;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Xml
{
    public class PaymentMethodImportManager : ImportManagerBase<PaymentMethod>
    {
        protected override AgendaType AgendaType => AgendaType.PaymentMethod;

        protected override XName ResponsePackSubRootElementName => PaymentMethodXmlName.LstPayment;

        protected override string PhExportAgendaName => "FormUh";

        protected override bool IsPagedXml => false;

        protected override string ProgressMessage => Strings.SynchronizationOfPaymentMethods;

        public PaymentMethodImportManager() : base(ContainerProvider.Resolve<PaymentMethodRepository>())
        {

        }

        protected override Task<PaymentMethod> SaveEntity(ImportEntity<PaymentMethod> importedEntity)
        {
            return Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        /// <summary>
        /// Explicit value-type casts throw when their element is missing or malformed: id,
        /// useInSales and useInOtherAgendas, plus, inside their optional blocks, the ticket value
        /// and the foreign-currency rate, amount and rateAutomaticaly. String casts such as name
        /// and text yield null instead.
        /// </summary>
        protected override void ParseEntityProperties(XElement element, ImportEntity<PaymentMethod> importedEntity)
        {
            var paymentMethod = importedEntity.Entity;

            var paymentElement = element.Element(PaymentMethodXmlName.PayPaymentHeader);

            if (paymentElement == null)
            {
                throw new Exception("Error when parsing XmlPaymentMethod, paymentMethodHeader element not found");
            }

            paymentMethod.Id = Guid.NewGuid();
            paymentMethod.PhId = (int)paymentElement.Element(PaymentMethodXmlName.PayId);
            paymentMethod.Name = (string)paymentElement.Element(PaymentMethodXmlName.PayName);
            paymentMethod.Text = (string)paymentElement.Element(PaymentMethodXmlName.PayText);
            paymentMethod.PaymentType = PaymentMethodHelper.GetPaymentType((string)paymentElement.Element(PaymentMethodXmlName.PayPaymentType));
            paymentMethod.UseInSales = (bool)paymentElement.Element(PaymentMethodXmlName.PayUseInSales);
            paymentMethod.UseInOtherAgendas = (bool)paymentElement.Element(PaymentMethodXmlName.PayUseInOtherAgendas);
            // The eet element is optional; when it is absent, Eet keeps whatever value the entity
            // already had.
            var eetIsEnabledLocally = (XElement)paymentElement.Element(PaymentMethodXmlName.PayEet);
            if (eetIsEnabledLocally != null)
            {
                paymentMethod.Eet = (bool)eetIsEnabledLocally;
            }
            // Unlike the explicit bool casts above, which follow XML boolean rules and accept "1",
            // TryParse accepts only true/false text. It yields false for "1", a missing element or
            // any other text.
            bool.TryParse((string)paymentElement.Element(PaymentMethodXmlName.PayCashDefault), out bool cashDefault);
            paymentMethod.CashDefault = cashDefault;

            var ticketElement = paymentElement.Element(PaymentMethodXmlName.PayTicket);

            if (ticketElement != null)
            {
                paymentMethod.TicketValue = (decimal)ticketElement.Element(PaymentMethodXmlName.PayValue);
            }

            var foreignCurrencyElement = paymentElement.Element(PaymentMethodXmlName.PayForeignCurrency);

            if (foreignCurrencyElement != null)
            {
                // Descendants searches at any depth, so the first typId anywhere under
                // foreignCurrency is taken; the int? cast gives null when there is none.
                var currencyIdElement = foreignCurrencyElement.Descendants(CommonXmlName.TypId);
                paymentMethod.ForeignCurrencyId = (int?)currencyIdElement.FirstOrDefault();
                paymentMethod.Rate = (decimal)foreignCurrencyElement.Element(PaymentMethodXmlName.PayRate);
                paymentMethod.Amount = (decimal)foreignCurrencyElement.Element(PaymentMethodXmlName.PayAmount);
                paymentMethod.RateAutomaticaly = (bool)foreignCurrencyElement.Element(PaymentMethodXmlName.PayRateAutomaticaly);
            }
        }

        /// <summary>
        /// Returns 0 when the header is missing, mirroring the accounting manager's handling.
        /// </summary>
        protected override int ParsePhIdFromElement(XElement element)
        {
            var phIdElement = element.Element(PaymentMethodXmlName.PayPaymentHeader);

            if (phIdElement == null)
            {
                return 0;
            }

            return (int)phIdElement.Element(PaymentMethodXmlName.PayId);
        }

        /// <summary>
        /// The base work runs before the default check, so the check sees the state after this
        /// import.
        /// </summary>
        protected override void AfterImportEntities(IEnumerable<ImportEntity<PaymentMethod>> importedEntities, List<IdPhIdHolder> deletedEntities)
        {
            base.AfterImportEntities(importedEntities, deletedEntities);

            ChecksDefaultPaymentMethodExistence();
        }

        /// <summary>
        /// Only records a message; synchronization goes on when the default is missing.
        /// </summary>
        private void ChecksDefaultPaymentMethodExistence()
        {
            if (CompanyCacheProvider.SaleVouchersDefaultPaymentId == null)
            {
                SynchronizationResult.Messages.Add(Strings.DefaultPaymentMethodNotSet);
            }
        }
    }
}
