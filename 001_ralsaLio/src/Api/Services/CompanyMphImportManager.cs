/*
 * Imports one company record from the MPH server and stores it locally as a company, its settings
 * and per-agenda record counts. GetEntitiesFromMph combines three API calls into a single DTO.
 * ConvertToEntities turns that DTO into a CompanyCreationInfo: it reuses the active company and
 * existing settings where they exist. SaveEntities then writes everything inside one repository
 * transaction. Both conversion and saving refuse a company whose identification number differs
 * from the cached active company. Repositories and the API service are resolved lazily from the
 * container and cached in fields on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Factories;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Events;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Xml;
using Strings = ralsaLio.Resources.Strings;

namespace ralsaLio.Api.Services
{
    public class CompanyMphImportManager : MphImportManagerBase<CompanyCreationInfo, Models.CompanyCreationInfoDto>
    {
        private ApiServices.Interfaces.ICompanyApiService apiService;
        private CompanyRepository companyRepository;
        private SettingsRepository settingsRepository;

        protected ApiServices.Interfaces.ICompanyApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<ApiServices.Interfaces.ICompanyApiService>());
        private CompanyRepository CompanyRepository => companyRepository ?? (companyRepository = ContainerProvider.Resolve<CompanyRepository>());
        private SettingsRepository SettingsRepository => settingsRepository ?? (settingsRepository = ContainerProvider.Resolve<SettingsRepository>());
        protected override string ProgressMessage => Strings.SynchronizationOfCompany;
        protected override AgendaType AgendaType => AgendaType.Company;

        /// <summary>
        /// Builds one combined DTO from separate settings, invoicing and record-count requests. The
        /// date, take and skip arguments are not used, so every call fetches the complete company
        /// data and returns a one-element list.
        /// </summary>
        protected override async Task<IEnumerable<Models.CompanyCreationInfoDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            Models.CompanySettingsDto companySettingsDto = await ApiService.GetCompanySettings();
            Models.CompanyInvoicingDto companyInvoicingDto = await ApiService.GetCompanyInvoicing();
            Models.RecordCountsByAgendaDto recordCountsByAgendaDto = await ApiService.GetRecordCountsByAgenda();

            // Read after all three awaits, so the stored synchronization time is the server time
            // of the latest response, which is the record-counts request.
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            var result = new Models.CompanyCreationInfoDto
            {
                CompanySettings = companySettingsDto,
                CompanyInvoicing = companyInvoicingDto,
                RecordCountsByAgenda = recordCountsByAgendaDto
            };

            return new List<Models.CompanyCreationInfoDto> {result};
        }

        /// <summary>
        /// Company data is never reported as deleted; the result is always an empty sequence.
        /// </summary>
        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            return Task.FromResult(Enumerable.Empty<Guid>());
        }

        /// <summary>
        /// Only the first DTO is converted and any others are ignored. An empty input yields null
        /// rather than an empty list. The company is built first, then both payment-method services
        /// get the DTO, then the settings and record counts are derived.
        /// </summary>
        protected override IEnumerable<CompanyCreationInfo> ConvertToEntities(IEnumerable<Models.CompanyCreationInfoDto> importedEntitiesDto)
        {
            Models.CompanyCreationInfoDto importedEntityDto = importedEntitiesDto.FirstOrDefault();
            if (importedEntityDto == null)
            {
                return null;
            }

            var entity = new CompanyCreationInfo();

            entity.Company = GetCompany(importedEntityDto);

            SetDefaultPaymentMethodGuids(importedEntityDto);

            // When settings already exist, GetSettings changes that object in place instead of
            // replacing it, so values the import does not touch are kept.
            Settings existingSettings = SettingsRepository.GetActiveCompanySettings();
            entity.Settings = GetSettings(existingSettings, importedEntityDto);
            
            AgendaRecordCountCollectionFactory agendaRecordCountCollectionFactory = ContainerProvider.Resolve<AgendaRecordCountCollectionFactory>();
            entity.AgendaRecordCounts = agendaRecordCountCollectionFactory.ConvertRecordCountsByAgendaDtoToAgendaRecordCounts(importedEntityDto.RecordCountsByAgenda);

            return new List<CompanyCreationInfo> {entity};
        }

        /// <summary>
        /// Company, settings and record counts are written in one repository transaction. Only the
        /// first entity is saved, and an empty sequence saves nothing.
        /// </summary>
        protected override Task SaveEntities(IEnumerable<CompanyCreationInfo> entities)
        {
            return CompanyRepository.DoInTransactionAsync(async () =>
            {
                CompanyCreationInfo entity = entities.FirstOrDefault();
                if (entity != null)
                {
                    await SaveEntity(entity);
                }
            });
        }

        protected override async Task SaveEntity(CompanyCreationInfo entity)
        {
            Company company = entity.Company;
            Settings settings = entity.Settings;
            List<AgendaRecordCount> agendaRecordCounts = entity.AgendaRecordCounts;

            // Repeats the identification-number check from GetCompany at save time against the
            // cache. A company that differs from the cached active one is never written.
            if (CompanyCacheProvider.ActiveCompany != null && CompanyCacheProvider.ActiveCompany.IdentificationNumber != company.IdentificationNumber)
            {
                throw new SynchronizationException(SynchronizationExceptionType.Company, ApiStrings.CompanyWasNotFoundInMph);
            }
            
            CompanyRepository.InsertOrUpdate(company);
            // Published right after the company is stored and before any settings are written.
            EventSystem.Publish<ActiveCompanyChangedEvent>();

            // No cached settings is treated as the first import. The MPH login from
            // SynchronizationInfo is stored for the active company unit, but only when
            // SynchronizationInfo is set, and the settings row is inserted. Otherwise the existing
            // row is updated.
            if (CompanyCacheProvider.Settings == null)
            {
                if (SynchronizationInfo != null)
                {
                    var mphServerCredentials = new MphServerCredentials
                    {
                        CompanyUnitId = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id,
                        UserName = SynchronizationInfo.MphUserName,
                        Password = SynchronizationInfo.MphPassword
                    };

                    await ContainerProvider.Resolve<ISecureStorageService>().SaveMphServerCredentialsAsync(mphServerCredentials);
                }
                
                SettingsRepository.Insert(settings);
            }
            else
            {
                SettingsRepository.Update(settings);
            }
            
            // The old record counts are deleted and the new list is saved, so only the counts from
            // this import remain.
            ContainerProvider.Resolve<AgendaRecordCountRepository>().DeleteOldAndSaveNewAgendaRecordCounts(agendaRecordCounts);
        }

        protected override void MarkDeletedEntities(IEnumerable<Guid> deletedEntityIds)
        {

        }

        /// <summary>
        /// Uses the cached active company, otherwise the active company from the repository,
        /// otherwise a new Company. Its fields are then overwritten from the settings and invoicing
        /// DTOs.
        /// </summary>
        private Company GetCompany(Models.CompanyCreationInfoDto importedEntityDto)
        {
            Company existingActiveCompany = CompanyCacheProvider.ActiveCompany ?? ContainerProvider.Resolve<CompanyRepository>().GetActiveCompany();
            Company company = existingActiveCompany ?? new Company();

            Models.CompanySettingsDto companySettings = importedEntityDto.CompanySettings;
            Models.CompanyInvoicingDto companyInvoicing = importedEntityDto.CompanyInvoicing;

            // Refuses to overwrite the cached active company with data from a different company
            // before any of its fields are changed.
            if (CompanyCacheProvider.ActiveCompany != null && CompanyCacheProvider.ActiveCompany.IdentificationNumber != companySettings.IC)
            {
                throw new SynchronizationException(SynchronizationExceptionType.Company, ApiStrings.CompanyWasNotFoundInMph);
            }

            company.Id = companySettings.Guid;
            company.IdentificationNumber = companySettings.IC;
            company.TaxIdentificationNumber = companySettings.DIC;
            company.CustomerId = companySettings.PhCustomerId;
            company.CompanyName = companySettings.CompanyName;
            company.Name = companySettings.Name;
            company.Surname = companySettings.Surname;
            company.Street = companySettings.Street;
            company.Zip = companySettings.ZIP;
            company.City = companySettings.City;
            company.Phone = companySettings.Phone;
            company.MobilePhone = companySettings.MobilePhone;
            company.Fax = companySettings.Fax;
            company.Email = companySettings.Email;
            company.Web = companySettings.Web;
            company.Register = companyInvoicing.Register;
            company.AccountancyType = GetAccountancyType(companySettings.AccountancyType);
            // The legal form is set to natural person whatever the imported data contains.
            company.BusinessLegalFormType = BusinessLegalFormType.NaturalPerson;
            company.VatPayerMonths = GetVatPayerMonths(companySettings.PayerType);
            company.IsVatIncluded = companyInvoicing.PayVAT;

            // The license hash is set only for a newly created company, after all fields are
            // assigned. An existing company keeps its stored hash.
            if (existingActiveCompany == null)
            {
                company.LicenseHash = company.GetLicenseHashAsString();
            }

            return company;
        }

        /// <summary>
        /// Starts from the existing settings or from defaults built with an empty string, then
        /// overwrites the fields that come from invoicing data and sets the sync type to MPohoda.
        /// </summary>
        private Settings GetSettings(Settings existingSettings, Models.CompanyCreationInfoDto importedEntityDto)
        {
            Models.CompanyInvoicingDto companyInvoicing = importedEntityDto.CompanyInvoicing;
            Settings settings = existingSettings ?? SettingsHelper.GetDefaultSettings(string.Empty);

            // The default VAT rate is overwritten on every import.
            settings.DefaultVatRate = companyInvoicing.RateVAT;

            // The printer and the sale voucher text are set only when settings are first created,
            // so later imports leave any locally changed values in place.
            if (existingSettings == null)
            {
                settings.SelectedPrinterId = ContainerProvider.Resolve<PrinterRepository>().CreateDefaultPrintersIfNotAnyAndReturnIdOfDefaultPrinter();
                settings.SaleVoucherText = companyInvoicing.SaleVoucherText;
            }

            settings.SyncType = SyncTypeEnum.MPohoda;
            settings.IsDocumentItemsGrouped = companyInvoicing.IsDocumentItemsGroupingAllowed;
            settings.IsStockItemChildPrintingAllowed = companyInvoicing.InvAllowPrintItemTemplateChild;
            settings.IsCenterUsed = companyInvoicing.IsCentreUsed;
            settings.IsOperationUsed = companyInvoicing.IsActivityUsed;

            return settings;
        }

        /// <summary>
        /// Zero maps to DoubleEntry and any other value to SingleEntry. For example, 0 gives
        /// DoubleEntry and 1 gives SingleEntry.
        /// </summary>
        private AccountancyType GetAccountancyType(int accountancyType)
        {
            var doubleEntry = (decimal) accountancyType;
            return doubleEntry == decimal.Zero ? AccountancyType.DoubleEntry : AccountancyType.SingleEntry;
        }

        /// <summary>
        /// Zero gives None, and any other value, for example 2, gives WholeCalendarYear.
        /// </summary>
        private VatPayerMonths GetVatPayerMonths(int payerType)
        {
            var wholeCalendarYear = (decimal) payerType;
            return wholeCalendarYear == decimal.Zero ? VatPayerMonths.None : VatPayerMonths.WholeCalendarYear;
        }

        /// <summary>
        /// Other agendas are handled before sale vouchers, and both services receive the same
        /// imported DTO.
        /// </summary>
        private void SetDefaultPaymentMethodGuids(Models.CompanyCreationInfoDto importedEntityDto)
        {
            SetDefaultPaymentMethodGuidForOtherAgendas(importedEntityDto);
            SetDefaultPaymentMethodGuidForSaleVouchers(importedEntityDto);
        }

        private void SetDefaultPaymentMethodGuidForOtherAgendas(Models.CompanyCreationInfoDto importedEntityDto)
        {
            OtherAgendasDefaultPaymentMethodService otherAgendasDefaultPaymentMethodService = ContainerProvider.Resolve<OtherAgendasDefaultPaymentMethodService>();
            otherAgendasDefaultPaymentMethodService.SetMphDefaultPaymentMethodGuid(importedEntityDto);
        }

        private void SetDefaultPaymentMethodGuidForSaleVouchers(Models.CompanyCreationInfoDto importedEntityDto)
        {
            SaleVouchersDefaultPaymentMethodService saleVouchersDefaultPaymentMethodService = ContainerProvider.Resolve<SaleVouchersDefaultPaymentMethodService>();
            saleVouchersDefaultPaymentMethodService.SetMphDefaultPaymentMethodGuid(importedEntityDto);
        }
    }
}
