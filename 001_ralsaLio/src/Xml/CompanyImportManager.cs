/*
 * Imports one company and its cash box configuration from a single XML document. It saves the
 * company, then creates or updates the active company's settings. GetXmlForImport chooses the
 * source: an embedded template for a test company, or the imported file otherwise. It also stores
 * the test flag that ParseEntityProperties later copies into the new Company.
 * ParseEntityProperties turns the configuration element into a Company and an optional
 * restrictions Settings object, and records in IsZeroVatRate whether the default VAT rate must
 * become 0. ImportEntities takes parsed entities off ParsedEntities on a background task and hands
 * each to SaveEntity, which reads that flag, so parsing and saving must run on the same instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.Services;
using ralsaLio.Services.DeviceId;
using ralsaLio.Utils;
using ralsaLio.Xml.SerializationServices;

namespace ralsaLio.Xml
{
    public class CompanyImportManager : ImportManagerBase<CompanyCreationInfo>
    {
        protected readonly CompanyRepository CompanyRepository;
        protected readonly SettingsRepository SettingsRepository;
        protected readonly DelayedDocumentRepository DelayedDocumentRepository;

        protected override AgendaType AgendaType => AgendaType.Company;
        protected override XName ResponsePackSubRootElementName => CompanyXmlName.KasaRalsaLioResponse;
        protected override string PhExportAgendaName => "Kasa";
        protected override bool IsPagedXml => false;

        /// <summary>
        /// Set in GetXmlForImport before any parsing, and copied into each Company that
        /// ParseEntityProperties builds.
        /// </summary>
        private bool IsTestCompany { get; set; }
        /// <summary>
        /// Reset to false at the start of each ParseEntityProperties call and set through
        /// SetZeroVatRate. SaveEntity reads it in both the insert and the update branch.
        /// </summary>
        private bool IsZeroVatRate { get; set; }
        /// <summary>
        /// Set only when the configuration holds a pack number that parses as an integer. It is
        /// never reset, so a later document without one leaves the earlier value in place (null on
        /// a new instance).
        /// </summary>
        public int? PohodaPackNum { get; set; }

        protected override string ProgressMessage => Strings.SynchronizationOfCompany;

        /// <summary>
        /// The repositories are resolved once from the container and kept for the life of the
        /// manager.
        /// </summary>
        public CompanyImportManager()
        {
            CompanyRepository = ContainerProvider.Resolve<CompanyRepository>();
            SettingsRepository = ContainerProvider.Resolve<SettingsRepository>();
            DelayedDocumentRepository = ContainerProvider.Resolve<DelayedDocumentRepository>();
        }

        /// <summary>
        /// Returns a list with exactly one document. The test-company template is used without
        /// checks. An imported file must contain the configuration element somewhere below its
        /// root, and it must not be applied while the current company is a test company; otherwise
        /// a SynchronizationException of the matching type is thrown.
        /// </summary>
        protected override List<XDocument> GetXmlForImport(Company company, bool isTestCompany)
        {
            var xDocuments = new List<XDocument>();
            // Stored before the document is loaded so that ParseEntityProperties, which runs
            // later, marks the created Company accordingly.
            IsTestCompany = isTestCompany;

            XDocument xDocument;
            if (isTestCompany)
            {
                xDocument = ContainerProvider.Resolve<IMKasaXmlSerializationService>().LoadXmlTemplateFromResource(XmlResourceName);
            }
            else
            {
                xDocument = FileService.LoadXmlFromFile(GetImportedXmlPath());

                if (!ContainsCompanyConfigurationElement(xDocument))
                {
                    throw new SynchronizationException(SynchronizationExceptionType.KasaXmlMissingElement, (Exception)null);
                }

                // A null company passes this check; only an existing test company blocks the
                // imported package.
                if (company?.IsTestCompany == true)
                {
                    throw new SynchronizationException(SynchronizationExceptionType.InitPackageUsedForTestCompany, (Exception)null);
                }
            }

            xDocuments.Add(xDocument);
            return xDocuments;
        }

        /// <summary>
        /// Both parameters are unused; entities come from the shared ParsedEntities collection
        /// instead. The loop keeps polling with TryTake until that collection reports IsCompleted,
        /// skips null entries, and saves entities one at a time in the order taken. A failing save
        /// is logged and rethrown, which ends the loop and faults the returned task.
        /// </summary>
        protected override Task ImportEntities(IEnumerable<ImportEntity<CompanyCreationInfo>> importedEntities, List<IdPhIdHolder> storedEntities)
        {
            return Task.Run(async () =>
            {
                while (!ParsedEntities.IsCompleted)
                {
                    if (ParsedEntities.TryTake(out var entity) && entity != null)
                    {
                        try
                        {
                            await SaveEntity(entity);
                        }
                        catch (Exception exc)
                        {
                            ExceptionService.LogException(exc);
                            throw;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// No stored companies are read here; the import receives an empty list of IdPhIdHolder
        /// records.
        /// </summary>
        protected override List<IdPhIdHolder> GetAllEntitiesFromDb()
        {
            return new List<IdPhIdHolder>();
        }

        /// <summary>
        /// The order of steps matters. The duplication check throws before anything is written, and
        /// license data from SynchronizationInfo replaces the parsed values. CheckVatPayerChange
        /// runs against the still-active old company before InsertOrUpdate, so a blocked VAT change
        /// leaves the database untouched. Settings are read only after the company is stored and
        /// ActiveCompanyChangedEvent is published. New settings get defaults plus server address,
        /// port and credentials from SynchronizationInfo. Existing settings receive only the parsed
        /// restrictions and the zero VAT rate, so their server values stay as they were.
        /// </summary>
        protected override async Task<CompanyCreationInfo> SaveEntity(ImportEntity<CompanyCreationInfo> importedEntity)
        {
            var companyCreationInfo = importedEntity.Entity;
            var company = companyCreationInfo.Company;
            var settingsInfo = companyCreationInfo.Settings;

            ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>().ThrowIfExistsCompanyUnitDuplication(company);
            if (SynchronizationInfo != null)
            {
                company.CustomerId = SynchronizationInfo.CustomerId;
                company.LastLicenseCheck = SynchronizationInfo.LastLicenseCheck;
                company.LicenseValidTo = SynchronizationInfo.LicenseValidTo;
                company.LicenseHash = SynchronizationInfo.LicenseHash;
            }

            // Keeps the hash from SynchronizationInfo or from parsing; it is recalculated only
            // when both left it null.
            company.LicenseHash ??= company.GetLicenseHashAsString();
            CheckVatPayerChange(company);

            if (CompanyCacheProvider.ActiveCompany != null)
            {
                // Carries the active company's Operation value onto the saved record instead of
                // the value on the newly built Company.
                company.Operation = CompanyCacheProvider.ActiveCompany.Operation;
            }
            company = CompanyRepository.InsertOrUpdate(company);
            EventSystem.Publish<ActiveCompanyChangedEvent>();

            var settings = SettingsRepository.GetActiveCompanySettings();
            if (settings == null)
            {
                // First-time setup: the default settings are named after the cash box, and a
                // default printer is created if none exists.
                settings = SettingsHelper.GetDefaultSettings(company.CashBoxName);
                settings.SelectedPrinterId = ContainerProvider.Resolve<PrinterRepository>().CreateDefaultPrintersIfNotAnyAndReturnIdOfDefaultPrinter();

                if (SynchronizationInfo != null)
                {
                    // Server address, port and credentials are taken from SynchronizationInfo only
                    // when settings are first created. The credentials are tied to the active
                    // company unit id and saved through secure storage.
                    settings.ServerAddress = SynchronizationInfo.ServerAddress;
                    settings.ServerPort = SynchronizationInfo.ServerPort;
                    var newMserverServerCredentials = new MserverServerCredentials
                    {
                        CompanyUnitId = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id,
                        UserName = SynchronizationInfo.ServerUserName,
                        Password = SynchronizationInfo.ServerPassword
                    };
                    await ContainerProvider.Resolve<ISecureStorageService>().SaveMServerServerCredentialsAsync(newMserverServerCredentials);
                }

                if (settingsInfo != null)
                {
                    SettingsHelper.CopyPohodaRestrictions(settings, settingsInfo);
                }

                if (IsZeroVatRate)
                {
                    settings.DefaultVatRate = 0;
                }

                SettingsRepository.Insert(settings);
            }
            else
            {
                if (settingsInfo != null)
                {
                    SettingsHelper.CopyPohodaRestrictions(settings, settingsInfo);
                }

                if (IsZeroVatRate)
                {
                    settings.DefaultVatRate = 0;
                }

                SettingsRepository.Update(settings);
            }

            return importedEntity.Entity;
        }

        /// <summary>
        /// Builds the Company only when the configuration has both the company info and the cash
        /// box info elements; otherwise Entity.Company is left untouched and only the settings are
        /// parsed. Missing optional elements leave their properties null or unchanged. Boolean
        /// casts throw if their element is absent or does not hold a boolean.
        /// </summary>
        protected override void ParseEntityProperties(XElement element, ImportEntity<CompanyCreationInfo> importedEntity)
        {
            var companyCreationInfo = importedEntity.Entity;
            // Reset here because the flag is instance state, and a previous parse may have set it.
            IsZeroVatRate = false;
            var configurationElement = element.Element(CompanyXmlName.KasaConfiguration);
            var pohodaPackNumElement = configurationElement?.Element(CompanyXmlName.KasaPohodaPackNum);
            if (pohodaPackNumElement != null && int.TryParse((string)pohodaPackNumElement, out var pohodaPackNumber))
            {
                PohodaPackNum = pohodaPackNumber;
            }

            var companyInfoElement = configurationElement?.Element(CompanyXmlName.KasaCompanyInfo);
            var cashBoxInfoElement = configurationElement?.Element(CompanyXmlName.KasaCashBoxInfo);
            if (companyInfoElement != null && cashBoxInfoElement != null)
            {
                // Each import gets a fresh Id; Key is taken from CompanyKey.
                var company = new Company
                {
                    Id = Guid.NewGuid(),
                    IsTestCompany = IsTestCompany,
                    Key = CompanyKey
                };

                var addressElement = companyInfoElement.Element(CompanyXmlName.KasaAddress);
                if (addressElement != null)
                {
                    company.CompanyName = (string)addressElement.Element(CommonXmlName.TypCompany);
                    company.Surname = (string)addressElement.Element(CommonXmlName.TypSurname);
                    company.Name = (string)addressElement.Element(CommonXmlName.TypName);
                    company.City = (string)addressElement.Element(CommonXmlName.TypCity);
                    company.Street = (string)addressElement.Element(CommonXmlName.TypStreet);
                    company.Number = (string)addressElement.Element(CommonXmlName.TypNumber);
                    company.Zip = (string)addressElement.Element(CommonXmlName.TypZip);
                    company.IdentificationNumber = (string)addressElement.Element(CommonXmlName.TypIdentificationNumber);
                    company.TaxIdentificationNumber = (string)addressElement.Element(CommonXmlName.TypTaxIdentificationNumber);
                    company.Phone = (string)addressElement.Element(CommonXmlName.TypPhone);
                    company.MobilePhone = (string)addressElement.Element(CommonXmlName.TypMobilPhone);
                    company.Fax = (string)addressElement.Element(CommonXmlName.TypFax);
                    company.Email = (string)addressElement.Element(CommonXmlName.TypEmail);
                    company.Web = (string)addressElement.Element(CommonXmlName.TypWww);
                }

                // Computed after the identity and address fields are set, from whatever the
                // Company holds at this point; the fields assigned below are not yet filled.
                company.LicenseHash = GetLicenseHashAsString(company);
                var unitType = (string)companyInfoElement.Element(CompanyXmlName.KasaUnitType);
                company.AccountancyType = ContainerProvider.Resolve<IMKasaXmlSerializationService>().GetAccountancyType(unitType);
                company.CompanyAffix = (string)companyInfoElement.Element(CashBoxXmlName.RalsaLioSuffix);

                var stateType = (string)companyInfoElement.Element(CompanyXmlName.KasaStateType);
                // Only the exact text "legalPerson" gives LegalPerson. Any other value, or a
                // missing element, gives NaturalPerson.
                company.BusinessLegalFormType = stateType == "legalPerson"
                    ? BusinessLegalFormType.LegalPerson
                    : BusinessLegalFormType.NaturalPerson;

                company.Register = (string)companyInfoElement.Element(CompanyXmlName.KasaRegister);

                // Without a VAT payer element the company counts as a VAT payer in every month,
                // and the VAT rate is not zeroed.
                company.VatPayerMonths = VatPayerMonths.WholeCalendarYear;
                var vatPayerElement = companyInfoElement.Element(CompanyXmlName.KasaVatPayer);
                if (vatPayerElement != null)
                {
                    // A non-payer for the whole period clears all month flags and forces the
                    // default VAT rate to 0.
                    if (vatPayerElement.Element(CompanyXmlName.KasaNonVatPayerWholePeriod) != null)
                    {
                        company.VatPayerMonths = VatPayerMonths.None;
                        SetZeroVatRate();
                    }
                    else
                    {
                        var modeCalendarElement = vatPayerElement.Element(CompanyXmlName.KasaChangeOfModeInCalendarYear)
                            ?.Element(CompanyXmlName.KasaModeCalendar);
                        if (modeCalendarElement != null)
                        {
                            // Each child element stands for one month in document order and must
                            // hold a boolean, or the cast below throws.
                            var monthsOfCalendarYear = modeCalendarElement.Elements().ToList();
                            company.VatPayerMonths = VatPayerMonths.None;

                            // Month i sets bit i-1. For example, children true, true, true, false
                            // and so on give flags 1|2|4 = 7, covering January to March. If today
                            // is in May, the fifth child is false, so SetZeroVatRate is called. A
                            // calendar element with no children leaves VatPayerMonths as None
                            // without zeroing the rate.
                            for (int i = 1; i <= monthsOfCalendarYear.Count; i++)
                            {
                                if ((bool)monthsOfCalendarYear[i - 1])
                                {
                                    company.VatPayerMonths |= (VatPayerMonths)(1 << (i - 1));
                                }
                                else if (DateTime.Today.Month == i)
                                {
                                    SetZeroVatRate();
                                }
                            }
                        }
                    }
                }

                // CashBoxPhId keeps its default when the id is missing or not an integer; the id
                // lookups below follow the same pattern.
                if (int.TryParse((string)cashBoxInfoElement.Element(CompanyXmlName.KasaId), out var id))
                {
                    company.CashBoxPhId = id;
                }

                company.CashBoxName = (string)cashBoxInfoElement.Element(CompanyXmlName.KasaName);
                company.CashBoxDescription = (string)cashBoxInfoElement.Element(CompanyXmlName.KasaDescription);

                var estElement = cashBoxInfoElement.Element(CompanyXmlName.KasaEst);
                if (estElement != null)
                {
                    company.BusinessPremises = (string)estElement.Element(CompanyXmlName.KasaCompany);
                    company.CashBoxCity = (string)estElement.Element(CompanyXmlName.KasaCity);
                    company.CashBoxStreet = (string)estElement.Element(CompanyXmlName.KasaStreet);
                    company.CashBoxZip = (string)estElement.Element(CompanyXmlName.KasaZip);
                    company.CashBoxPhone = (string)estElement.Element(CompanyXmlName.KasaPhone);
                    company.CashBoxMobilePhone = (string)estElement.Element(CompanyXmlName.KasaMobilePhone);
                    company.CashBoxFax = (string)estElement.Element(CompanyXmlName.KasaFax);
                    company.CashBoxEmail = (string)estElement.Element(CompanyXmlName.KasaEmail);
                }

                // The null-conditional access turns a missing parent element into a null string,
                // so TryParse fails and the property is left unset.
                if (int.TryParse((string)cashBoxInfoElement.Element(CompanyXmlName.KasaCentre)?.Element(CommonXmlName.TypId), out var centre))
                {
                    company.Centre = centre;
                }
                if (int.TryParse((string)cashBoxInfoElement.Element(CompanyXmlName.KasaDefaultStore)?.Element(CommonXmlName.TypId), out var warehouseId))
                {
                    company.DefaultWarehouse = warehouseId;
                }
                if (int.TryParse((string)cashBoxInfoElement.Element(CompanyXmlName.KasaDefaultSellingPrice)?.Element(CommonXmlName.TypId), out var sellingPriceId))
                {
                    company.DefaultSellingPrice = sellingPriceId;
                }
                if (int.TryParse((string)cashBoxInfoElement.Element(CompanyXmlName.KasaDefaultPaymentType)?.Element(CommonXmlName.TypId), out var paymentId))
                {
                    company.DefaultPaymentType = paymentId;
                }

                company.Text = (string)cashBoxInfoElement.Element(CompanyXmlName.KasaText);
                company.Footer = (string)cashBoxInfoElement.Element(CompanyXmlName.KasaFooter);
                // Unlike the other fields, this cast requires the element: a missing or
                // non-boolean value throws and stops the parse.
                company.IsVatIncluded = (bool)cashBoxInfoElement.Element(CompanyXmlName.KasaIsVatInc);

                companyCreationInfo.Company = company;
            }

            // Runs even when no Company was built; the result is null when there is no
            // restrictions element.
            companyCreationInfo.Settings = ParseSettings(configurationElement);
        }

        /// <summary>
        /// Always 0; the company element is not matched by an id from the XML.
        /// </summary>
        protected override int ParsePhIdFromElement(XElement element)
        {
            return 0;
        }

        /// <summary>
        /// Virtual so a subclass can supply another hash; yields null for a null company.
        /// </summary>
        protected virtual string GetLicenseHashAsString(Company company)
        {
            return company?.GetLicenseHashAsString();
        }

        /// <summary>
        /// Returns false for a null document or one without a root. Otherwise it searches all
        /// descendants, not just the root's direct children.
        /// </summary>
        private bool ContainsCompanyConfigurationElement(XDocument document)
        {
            var root = document?.Root;
            if (root == null)
            {
                return false;
            }

            return root.Descendants(CompanyXmlName.KasaConfiguration).Any();
        }

        /// <summary>
        /// Marks that SaveEntity sets the default VAT rate of the saved company's settings to 0.
        /// </summary>
        private void SetZeroVatRate()
        {
            IsZeroVatRate = true;
        }

        /// <summary>
        /// Blocks a switch from VAT payer to non-payer in the current month while delayed documents
        /// exist. For example, in March the month flag is 1 &lt;&lt; 2 = 4. If the active company
        /// has bit 4 and the new company does not, any row in DelayedDocumentRepository raises
        /// PendingDelayedDocuments. With no active company, or any other combination, nothing is
        /// checked.
        /// </summary>
        private void CheckVatPayerChange(Company newCompany)
        {
            var oldCompany = CompanyCacheProvider.ActiveCompany;

            if (oldCompany != null)
            {
                var currentMonthValue = (VatPayerMonths)(1 << (DateTime.Now.Month - 1));
                var oldCompanyIsVatPayerInCurrentMonth = (oldCompany.VatPayerMonths & currentMonthValue) == currentMonthValue;
                var newCompanyIsNotVatPayerInCurrentMonth = (newCompany.VatPayerMonths & currentMonthValue) != currentMonthValue;

                if (oldCompanyIsVatPayerInCurrentMonth && newCompanyIsNotVatPayerInCurrentMonth)
                {
                    if (DelayedDocumentRepository.GetQuery().Any())
                    {
                        throw new SynchronizationException(SynchronizationExceptionType.PendingDelayedDocuments, (Exception)null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the configuration is null or has no restrictions element.
        /// </summary>
        private Settings ParseSettings(XElement configurationElement)
        {
            var pohodaRestrictionsElement = configurationElement?.Element(CompanyXmlName.KasaPohodaRestriction);
            if (pohodaRestrictionsElement != null)
            {
                // These ten flags are required, so a missing or non-boolean element throws. The
                // flags read below are optional and keep the Settings defaults when absent.
                var settings = new Settings
                {
                    LockPin = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaLockPin),
                    Administration = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaAdministration),
                    AdministrationPass = (string)pohodaRestrictionsElement.Element(CompanyXmlName.KasaAdministrationPass),
                    ChangePrice = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaChangePrize),
                    TextItems = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaTextItems),
                    DelayedDocument = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaDelayedDocument),
                    ChangeEet = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaChangeEet),
                    ExportXml = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaExportXml),
                    CreateBackup = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaCreateBackup),
                    RestoreBackup = (bool)pohodaRestrictionsElement.Element(CompanyXmlName.KasaRestoreBackup)
                };

                // The delete-records flag falls back to the delete-item element when the former is
                // missing.
                var deleteRecordsElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaDeleteRecords) ??
                                            pohodaRestrictionsElement.Element(CompanyXmlName.KasaDeleteItem);
                if (deleteRecordsElement != null)
                {
                    settings.DeleteRecords = (bool)deleteRecordsElement;
                }

                var createCustomerElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaCreateCustomer);
                if (createCustomerElement != null)
                {
                    settings.CreateCustomer = (bool)createCustomerElement;
                }

                var depositsWithdrawalsElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaDepositsWithdrawals);
                if (depositsWithdrawalsElement != null)
                {
                    settings.DepositsWithdrawals = (bool)depositsWithdrawalsElement;
                }

                var agendaHistoryElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaAgendaHistory);
                if (agendaHistoryElement != null)
                {
                    settings.AgendaHistory = (bool)agendaHistoryElement;
                }
                else
                {
                    // Unlike the other optional flags, a missing agenda-history element means
                    // true.
                    settings.AgendaHistory = true;
                }

                var createCashRegisterDocElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaCreateCashRegisterDoc);
                if (createCashRegisterDocElement != null)
                {
                    settings.CreateCashRegisterDoc = (bool)createCashRegisterDocElement;
                }

                var accountDayByDayElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaAccountDayByDay);
                if (accountDayByDayElement != null)
                {
                    settings.AccountDayByDay = (bool)accountDayByDayElement;
                }

                var canDoDiffExportElement = pohodaRestrictionsElement.Element(CompanyXmlName.KasaCanDoDiffExport);
                if (canDoDiffExportElement != null)
                {
                    settings.CanDoDiffExport = (bool)canDoDiffExportElement;
                }

                var canCreateIssueSlip = pohodaRestrictionsElement.Element(CompanyXmlName.KasaCanCreateIssueSlip);
                if (canCreateIssueSlip != null)
                {
                    settings.CanCreateIssueSlip = (bool)canCreateIssueSlip;
                }

                // Computed last so the hash reflects every flag set above.
                settings.RestrictionsHash = settings.GetRestrictionsHashAsString();

                return settings;
            }

            return null;
        }
    }
}
