/*
 * Imports bank accounts from a non-paged list into BankAccountRepository, with one upsert per
 * parsed account. The import declares a required version. Its handler for an older-than-required
 * version runs the base handling and then throws OldPohodaSynchronizationException, which aborts
 * the import.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using System.Threading.Tasks;

namespace ralsaLio.Xml
{
    public class BankAccountImportManager : ImportManagerBase<BankAccount>
    {
        protected override XName ResponsePackSubRootElementName => BankAccountXmlName.LstBankAccount;

        protected override string PhExportAgendaName => "Ucet";

        protected override bool IsPagedXml => false;

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfBankAccounts;

        protected override AgendaType AgendaType => AgendaType.BankAccount;

        protected override int? RequiredPohodaVersion => 12200;

        public BankAccountImportManager() : base(ContainerProvider.Resolve<BankAccountRepository>())
        {
        }

        protected override async Task<BankAccount> SaveEntity(ImportEntity<BankAccount> importedEntity)
        {
            // The synchronous upsert is wrapped in Task.FromResult; unlike the address-book
            // import, nothing is counted here.
            return await Task.FromResult(Repository.InsertOrUpdate(importedEntity));
        }

        protected override void ParseEntityProperties(XElement element, ImportEntity<BankAccount> importedEntity)
        {
            var entity = importedEntity.Entity;

            var elementHeader = element.Element(BankAccountXmlName.BkaBankAccountHeader);
            if (elementHeader == null)
            {
                throw new Exception("Error when parsing BankAccount, bankAccountHeader element not found.");
            }

            // A new Guid is assigned on every parse, and the int cast throws when the id element
            // is missing or not numeric.
            entity.Id = System.Guid.NewGuid();
            entity.PhId = (int)elementHeader.Element(BankAccountXmlName.BkaId);
            // Missing text elements become null through the string casts.
            entity.ShortName = (string)elementHeader.Element(BankAccountXmlName.BkaIds);
            entity.AccountNumber = (string)elementHeader.Element(BankAccountXmlName.BkaNumberAccount);
            entity.Name = (string)elementHeader.Element(BankAccountXmlName.BkaNameBank);
            entity.Iban = (string)elementHeader.Element(BankAccountXmlName.BkaIban);
            entity.Swift = (string)elementHeader.Element(BankAccountXmlName.BkaSwift);

            var bankCodeElement = elementHeader.Element(BankAccountXmlName.BkaCodeBank);
            // The bank code falls back to an empty string instead of null when the element is
            // absent.
            entity.BankCode = bankCodeElement != null ? (string)bankCodeElement : string.Empty;

            var paymentTerminalElement = elementHeader.Element(BankAccountXmlName.BkaPayTerminal);
            // The payment terminal is written only when present, so an existing value survives an
            // entry without it.
            if (paymentTerminalElement != null)
            {
                entity.PaymentTerminal = (string)paymentTerminalElement;
            }

            var cancelledElement = elementHeader.Element(BankAccountXmlName.BkaCancelled);
            // The cancellation date must match yyyy-MM-dd exactly under the invariant culture;
            // values with a time part or another layout fail TryParseExact and leave CancelledDate
            // untouched.
            if (cancelledElement != null && DateTime.TryParseExact((string)cancelledElement, "yyyy-MM-dd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var cancelledDate))
            {
                entity.CancelledDate = cancelledDate;
            }
        }

        protected override int ParsePhIdFromElement(XElement element)
        {
            // A missing header yields 0 instead of an exception.
            var header = element.Element(BankAccountXmlName.BkaBankAccountHeader);
            if (header is null)
            {
                return 0;
            }
            return (int) header.Element(BankAccountXmlName.BkaId);
        }

        protected override void ResolveOlderThanRequiredPohodaVersion()
        {
            base.ResolveOlderThanRequiredPohodaVersion();
            throw new OldPohodaSynchronizationException();
        }
    }
}
