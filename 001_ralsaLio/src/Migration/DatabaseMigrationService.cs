/*
 * Brings the application's database up to its current schema version by giving an ordered list of
 * migration types to the base class, and supplies InitializeNewDb, which creates every table in
 * one transaction and reports a fresh installation. A static entry point wires up progress
 * reporting. It stores two IProgress sinks in static properties, subscribes static handlers to the
 * base class's events, runs the instance InitializeDatabase, and then unhooks and clears
 * everything. The instance InitializeDatabase creates the schema change log table, seeds it from
 * the legacy Migration table through GetLegacyDbVersion and DeleteLegacyMigrationTable, and then
 * migrates. Both InitializeDatabase methods hand failures back as Exception values instead of
 * throwing them.
 */
using ralsaLio.Migration.Migrations;
using ralsaLio.Repositories;
using ralsaLio.Repositories.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Common.Migration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.Migration
{
    public class DatabaseMigrationService : DatabaseMigrationServiceBase
    {
        /// <summary>
        /// Version that GetLegacyDbVersion returns for a database that has a Company table but no
        /// legacy Migration table; it is also the value given to the base class as
        /// FirstVersionWithMigrationSupport.
        /// </summary>
        public const int FirstVersionWithMigrationSupportValue = 2016120500;
        /// <summary>
        /// The name is also written out literally in the SELECT in GetLegacyDbVersion, so the
        /// constant and that query must change together.
        /// </summary>
        public const string LegacyMigrationTableName = "Migration";

        /// <summary>
        /// The unwrapped connection, kept alongside the wrapped copy given to the base class; it is
        /// used for repository checks, table creation and the legacy-table SQL.
        /// </summary>
        private readonly DatabaseConnection connection;

        /// <summary>
        /// Static so the static event handlers can reach it. Only the static InitializeDatabase
        /// sets it, for the length of one run, and it is reset to null afterwards, so the handlers'
        /// null-conditional calls report nothing outside such a run.
        /// </summary>
        private static IProgress<string> SingleMigrationProgress { get; set; }

        /// <summary>
        /// Receives the overall progress text, first the pending total and then "n/total"; it
        /// follows the same lifetime rules as SingleMigrationProgress.
        /// </summary>
        private static IProgress<string> AllMigrationsProgress { get; set; }

        /// <summary>
        /// Pending migration count saved by OnMigrationsStarted and read by OnMigrationBegan to
        /// build the total part of its "n/total" text.
        /// </summary>
        private static int MigrationCount { get; set; }

        /// <summary>
        /// Migration classes are yielded lazily in this order, and each carries its own version in
        /// a DatabaseMigration attribute, such as 2016120600 on the Settings migration below. A
        /// migration class that is not yielded here is never offered to the base class.
        /// </summary>
        protected override IEnumerable<Type> MigrationTypes
        {
            get
            {
                yield return typeof(TableSettingsAddColumnNumberOfAppendedLinesAndIsPaperCut);
                yield return typeof(TableCompanyRenameColumnCutomerIdToCustomerId);
                yield return typeof(TableDocumentAddColumnEetReceivedDateAndEetIsVerificationSendingMode);
                yield return typeof(TableSettingsAddColumnShowItemsByWarehouseCategory);
                yield return typeof(TableSettingsAndColumnIsEetUsedAndEetUsedFrom);
                yield return typeof(TableSettingsAddColumnPackageSynchronizationType);
                yield return typeof(TableSettingsAddColumnIsCashDrawerOpened);
                yield return typeof(TableDocumentAddColumnNote);
                yield return typeof(TableSettingsAddColumnsForSecurity);
                yield return typeof(TableDocumentAddColumnPaymentMethod);
                yield return typeof(TableDocumentAddPhSyncDate);
                yield return typeof(TableSettingsAddColumnIsApplicationLocked);
                yield return typeof(TableSettingsAddColumnsForNetPrinter);
                yield return typeof(AddColumnIsDeleted);
                yield return typeof(TableStockItemAddColumnPluString);
                yield return typeof(TableNumericalSeriesAddColumnNumber);
                yield return typeof(TableStockItemAddColumnCodeNameEanNormalized);
                yield return typeof(TableSettingsDropColumnShowItemsByWarehouseCategory);
                yield return typeof(TableBusinessPartnerAddColumnSellingPriceType);
                yield return typeof(TableCompanyAddColumnTitle);
                yield return typeof(TableSettingsAddSharedPrinterColumns);
                yield return typeof(TableBusinessPartnerAddColumnsToSearch);
                yield return typeof(TableSettingsAddColumnTimeoutAfterPrint);
                yield return typeof(AddTableDelayedDocumentAndChangeTableDocument);
                yield return typeof(AddTableTiedStockItem);
                yield return typeof(TableSettingsAddColumnGroupDocumentItemsAndSaleVoucherItemText);
                yield return typeof(TableSettingsChangeColumnTimeoutAfterPrint);
                yield return typeof(TableStockItemAddColumnsHasBatchAndSerialNumber);
                yield return typeof(TableDocumentAddColumnEetCertificateThumbprint);
                yield return typeof(TableSettingsAddStockItemQuantityColumns);
                yield return typeof(AddTableTiedStockItemSellingPrice);
                yield return typeof(TableStockItemAddColumnPhReservedQuantity);
                yield return typeof(AddTableStockItemToStockItemChildAndStockItemChildSellingPrice);
                yield return typeof(AddColumnParentItemIdAndRelationType);
                yield return typeof(TableStockItemAddColumnHasSales);
                yield return typeof(AddStockItemSellingPriceIndex);
                yield return typeof(TableSettingsAddIsStockItemChildPrintingAllowedColumns);
                yield return typeof(AddRounding);
                yield return typeof(AddPaymentMethodEet);
                yield return typeof(AddEetStatusToDelayedDocument);
                yield return typeof(ModifyUsbPrinterMacAddress);
                yield return typeof(AddScannerSettings);
                yield return typeof(AddItemCounterToDelayedDocument);
                yield return typeof(AddBackupDirectory);
                yield return typeof(AddDeleteBackupsAndBackupsToKeep);
                yield return typeof(MoveLastSuccessfullLicenseCheckToCompany);
                yield return typeof(AddLicenseValidToColumn);
                yield return typeof(AddLicenseHashColumn);
                yield return typeof(RemovePackageSynchronizationTypeFromSettings);
                yield return typeof(AddCentreColumnToDocument);
                yield return typeof(AddBackupUriColumnToSettings);
                yield return typeof(AddBackupBeforeSyncColumnToSettings);
                yield return typeof(AddIsPackageSecuredColumnToSettings);
                yield return typeof(AddRestrictionColumnsToSettings);
                yield return typeof(AddRestrictionsHashColumnToSettings);
                yield return typeof(RenameDeleteItemColumnInSettings);
                yield return typeof(AddDeleteSynchronizedDocumentsAndDeleteDocumentsDayLimit);
                yield return typeof(ChangeDeleteDocumentsDayLimitDefaultValue);
                yield return typeof(TableDocumentAddColumnServerModifiedDate);
                yield return typeof(AddTableNumericalSeriesMph);
                yield return typeof(AddReclamationQuantityToStockItem);
                yield return typeof(ChangeSynchronizationHistoryDateToDateTimeOffset);
                yield return typeof(ChangeDocumentDateTimesToDateTimeOffsets);
                yield return typeof(AddNotNullConstraintToLicenseHashColumn);
                yield return typeof(UpdateDocumentEetStatus);
                yield return typeof(AddKeyToCompany);
                yield return typeof(AddTaxIdentificationNumberToLicenseHash);
                yield return typeof(AddCentreToDocumentItem);
                yield return typeof(AddOperationColumns);
                yield return typeof(AddAdditionalTextColumns);
                yield return typeof(AddIsItemCodeAndNotePrintedColumns);
                yield return typeof(AddPdfFormatColumn);
                yield return typeof(AddCreatedByColumnToDocument);
                yield return typeof(AddTerminalColumns);
                yield return typeof(AddTerminalErcIdColumn);
                yield return typeof(AddBankAccountTable);
                yield return typeof(AddPaymentMethodAccountingTable);
                yield return typeof(AddCentreToPaymentMethodAccounting);
                yield return typeof(ChangeNameColumnMaxLengthInBusinessPartnerTable);
                yield return typeof(AddPaymentTerminalColumnsToDocument);
                yield return typeof(AddVatCalculationMethodColumnToDocument);
                yield return typeof(AddPaymentColumnsToDocument);
                yield return typeof(AddCountryTable);
                yield return typeof(AddGlobalSettingsTable);
                yield return typeof(AddIsCenterAndOperationUsedColumns);
                yield return typeof(TicketValueToDecimal);
                yield return typeof(AddMphColumnsToBusinessPartner);
                yield return typeof(AddDocumentPaymentTable);
                yield return typeof(AddDelayedDocumentPaymentTable);
                yield return typeof(AddEetPricesColumnsToDocument);
                yield return typeof(AddPh12300RestrictionColumns);
                yield return typeof(AddServicedQuantityToStockItemTable);
                yield return typeof(ChangeDocumentTypeForNumericalSeries);
                yield return typeof(TableDocumentAddColumnSaleVoucherType);
                yield return typeof(TableNumericalSeriesMphAddColumnDocumentType);
                yield return typeof(AddPrinterTable_2020021800);
                yield return typeof(AddColumnEetItemType);
                yield return typeof(TableDocumentAddEetPriceColumns);
                yield return typeof(AddScannerTable_2020030200);
                yield return typeof(RepairAddPrinterTableMigration);
                yield return typeof(EnforceImportOfAllMphAddressBookEntities);
                yield return typeof(RemoveStockItemSellingPriceIndex_2020040200);
                yield return typeof(AddPaymentTerminalTypeColumn);
                yield return typeof(EnforceImportOfAllMphPaymentMethods);
                yield return typeof(AddNormalizedColumsForGridGrouping_2020052500);
                yield return typeof(AddCanDoDiffExportColumnToSettings);                
                yield return typeof(CreateIssueSlipTables_2020060400);
                yield return typeof(AddCanCreateIssueSlipColumnToSettings_2020061100);
                yield return typeof(DropAgendaColumnFromNumericalSeriesTable_2020061600);
                yield return typeof(AddWeightEanColumns);
                yield return typeof(EnforceImportOfIssueSlipsByNumericalSeries_2020063000);
                yield return typeof(AddMphLicenceColumns);
                yield return typeof(AddAgendaRecordCountTable);
                yield return typeof(AddAllowNegativeStockQuantityToWarehouseDivision);
                yield return typeof(AddTableRegistrationNumber);
                yield return typeof(AddIssuedToSettings);
                yield return typeof(DeleteCompanyIdFromAllCompanyDependentTables);
                yield return typeof(AddIsIssuedEmailPrintedToSettings);
            }
        }

        /// <summary>
        /// Reuses the public constant, so the base class and GetLegacyDbVersion see the same
        /// number.
        /// </summary>
        protected override int FirstVersionWithMigrationSupport => FirstVersionWithMigrationSupportValue;

        /// <summary>
        /// ExistsPendingMigration compares the stored database version against this exact value.
        /// </summary>
        protected override int ApplicationDbVersion => 2020102900;

        /// <summary>
        /// The base class gets the connection through a DbConnectionWrapper, while this class keeps
        /// the unwrapped one for its own queries.
        /// </summary>
        public DatabaseMigrationService(DatabaseConnection connection) : base(new DbConnectionWrapper(connection))
        {
            this.connection = connection;
        }

        /// <summary>
        /// Returns false when the Company table is missing, so an empty database is never reported
        /// as pending. Otherwise any mismatch counts: a stored version of 2020061100 and one above
        /// 2020102900 both give true, and only an exact match gives false.
        /// </summary>
        public bool ExistsPendingMigration()
        {
            // A CompanyRepository built over this connection serves only to test whether the
            // Company table exists.
            var repository = new CompanyRepository(this.connection);
            if (!repository.ExistsTable())
            {
                return false;
            }

            return this.GetDatabaseVersion() != ApplicationDbVersion;
        }

        /// <summary>
        /// Contains no await, so all the work runs synchronously on the caller and the returned
        /// task is already finished. Returns null on success and an Exception otherwise; anything
        /// thrown inside the try is wrapped under the generic migration error message.
        /// </summary>
        public async Task<Exception> InitializeDatabase()
        {
            try
            {
                // Created before the next line seeds it.
                this.InitializeSchemaChangeLogTableStructure();
                // Passes method groups, so the legacy version is read and the Migration table
                // dropped only when the base class invokes these delegates.
                this.InitializeSchemaChangeLogWithLegacyDbVersion(this.GetLegacyDbVersion, this.DeleteLegacyMigrationTable);
                // A successful result maps to null, which callers treat as no error.
                var result = this.Migrate();
                if (result.IsOk)
                {
                    return null;
                }

                // An exception carried by the result takes priority over the error-type check
                // below.
                if (result.Exception != null)
                {
                    return result.Exception;
                }

                // An unsupported database version becomes the NotSupportedDb message with no inner
                // exception; every other failure falls through to the generic DbMigrationError
                // message.
                if (result.ErrorType == MigrationErrorType.UnsupportedDbVersion)
                {
                    return new Exception(Strings.NotSupportedDb);
                }

                return result.Exception ?? new Exception(Strings.DbMigrationError);
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception of the generic error.
                return new Exception(Strings.DbMigrationError, e);
            }
        }

        /// <summary>
        /// Initialize database.
        /// </summary>
        /// <param name="connection">Connection.</param>
        /// <param name="allMigrationsProgress">Progress.</param>
        /// <param name="singleMigrationProgress">Status.</param>
        /// <returns>Null or error.</returns>
        public static async Task<Exception> InitializeDatabase(DatabaseConnection connection, IProgress<string> allMigrationsProgress, IProgress<string> singleMigrationProgress)
        {
            // Stored before subscribing, so the handlers have sinks to report to as soon as events
            // start.
            AllMigrationsProgress = allMigrationsProgress;
            SingleMigrationProgress = singleMigrationProgress;
            var migrationService = new DatabaseMigrationService(connection);
            migrationService.MigrationsStarted += OnMigrationsStarted;
            migrationService.MigrationBegan += OnMigrationBegan;
            migrationService.MigrationProgressChanged += OnMigrationProgressChanged;
            // The instance method returns failures instead of throwing, so the unsubscribe and
            // reset lines after this await also run when migration fails.
            var result = await migrationService.InitializeDatabase();
            // Handlers are removed in the reverse order of subscription.
            migrationService.MigrationProgressChanged -= OnMigrationProgressChanged;
            migrationService.MigrationBegan -= OnMigrationBegan;
            migrationService.MigrationsStarted -= OnMigrationsStarted;
            // Blanks the single-migration text, which the last progress event may have left at a
            // percentage, before the sinks are dropped.
            SingleMigrationProgress?.Report(string.Empty);
            SingleMigrationProgress = null;
            AllMigrationsProgress = null;
            return result;
        }

        /// <summary>
        /// Builds the initial change log entry, then creates every repository's table inside one
        /// transaction and inserts the change log last, so the entry is written only after every
        /// Initialize call has succeeded. On any exception it logs the exception and returns
        /// MigrationResult.Error carrying it.
        /// </summary>
        protected override MigrationResult InitializeNewDb()
        {
            try
            {
                // Built outside the transaction, so a failure here is caught and returned before
                // any table is created.
                var changeLog = this.CreateInitialDbMigrationSchemaChangeLog();
                this.connection.RunInTransaction(() =>
                {
                    // Unlike the CompanyRepository instances elsewhere in this class, these
                    // repositories are constructed without a connection argument.
                    var companyRepository = new CompanyRepository();
                    var saleVoucherRepository = new SaleVoucherRepository();
                    var issueSlipRepository = new IssueSlipRepository();
                    var stockItemRepository = new StockItemRepository();
                    var businessPartnerRepository = new BusinessPartnerRepository();
                    var settingsRepository = new SettingsRepository();
                    var numericalSeriesRepository = new NumericalSeriesRepository();
                    var warehouseDivisionRepository = new WarehouseDivisionRepository();
                    var warehouseCategoryRepository = new WarehouseCategoryRepository();
                    var stockItemToWarehouseCategoryRepository = new StockItemToWarehouseCategoryRepository();
                    var costCenterRepository = new CostCenterRepository();
                    var operationRepository = new OperationRepository();
                    var paymentMethodRepository = new PaymentMethodRepository();
                    var sellingPriceRepository = new SellingPriceRepository();
                    var stockItemSellingPriceRepository = new StockItemSellingPriceRepository();
                    var synchronizationHistoryRepository = new SynchronizationHistoryRepository();
                    var delayedDocumentRepository = new DelayedDocumentRepository();
                    var tiedStockItemRepository = new TiedStockItemRepository();
                    var tiedStockItemSellingPriceRepository = new TiedStockItemSellingPriceRepository();
                    var stockItemToStockItemChildRepository = new StockItemToStockItemChildRepository();
                    var stockItemChildSellingPriceRepository = new StockItemChildSellingPriceRepository();
                    var numericalSeriesMphRepository = new NumericalSeriesMphRepository();
                    var bankAccountRepository = new BankAccountRepository();
                    var paymentMethodAccountingRepository = new PaymentMethodAccountingRepository();
                    var countryRepository = new CountryRepository();
                    var globalSettingsRepository = new GlobalSettingsRepository();
                    var printerRepository = new PrinterRepository();
                    var scannerRepository = new ScannerRepository();
                    var agendaRecordCountRepository = new AgendaRecordCountRepository();
                    var registrationNumberRepository = new RegistrationNumberRepository();

                    // Each Initialize call runs inside the transaction opened above; an exception
                    // from any of them leaves the lambda before the change log insert.
                    saleVoucherRepository.Initialize();
                    issueSlipRepository.Initialize();
                    stockItemRepository.Initialize();
                    businessPartnerRepository.Initialize();
                    settingsRepository.Initialize();
                    companyRepository.Initialize();
                    numericalSeriesRepository.Initialize();
                    warehouseDivisionRepository.Initialize();
                    warehouseCategoryRepository.Initialize();
                    stockItemToWarehouseCategoryRepository.Initialize();
                    costCenterRepository.Initialize();
                    operationRepository.Initialize();
                    paymentMethodRepository.Initialize();
                    sellingPriceRepository.Initialize();
                    stockItemSellingPriceRepository.Initialize();
                    synchronizationHistoryRepository.Initialize();
                    delayedDocumentRepository.Initialize();
                    tiedStockItemRepository.Initialize();
                    tiedStockItemSellingPriceRepository.Initialize();
                    stockItemToStockItemChildRepository.Initialize();
                    stockItemChildSellingPriceRepository.Initialize();
                    numericalSeriesMphRepository.Initialize();
                    bankAccountRepository.Initialize();
                    paymentMethodAccountingRepository.Initialize();
                    countryRepository.Initialize();
                    globalSettingsRepository.Initialize();
                    printerRepository.Initialize();
                    scannerRepository.Initialize();
                    agendaRecordCountRepository.Initialize();
                    registrationNumberRepository.Initialize();
                    // Inserted in the same transaction as the tables it describes.
                    this.connection.Insert(changeLog);
                });
                return MigrationResult.Success(MigrationExecutionType.FreshInstallation);
            }
            catch (Exception e)
            {
                // No source position is passed, and this class's LogException ignores that
                // argument anyway.
                this.LogException(e, string.Empty);
                return MigrationResult.Error(e);
            }
        }

        /// <summary>
        /// Discards sourceCodePositionId and forwards only the exception to ExceptionService.
        /// </summary>
        protected override void LogException(Exception e, string sourceCodePositionId)
        {
            ExceptionService.LogException(e);
        }

        /// <summary>
        /// Has three outcomes. It returns null when there is no Company table, and
        /// FirstVersionWithMigrationSupportValue (2016120500) when Company exists but the legacy
        /// Migration table does not. Otherwise it returns the Version read from one row of
        /// Migration, so a stored Version of 2017000000 yields 2017000000.
        /// </summary>
        private int? GetLegacyDbVersion()
        {
            var repository = new CompanyRepository(this.connection);
            if (!repository.ExistsTable())
            {
                return null;
            }

            if (!this.connection.ExistsTable(LegacyMigrationTableName))
            {
                return FirstVersionWithMigrationSupportValue;
            }

            return this.connection.ExecuteScalar<int>("SELECT Version FROM Migration LIMIT 1;");
        }

        /// <summary>
        /// Handed to the base class as a delegate alongside GetLegacyDbVersion; it removes the
        /// table named by LegacyMigrationTableName.
        /// </summary>
        private void DeleteLegacyMigrationTable()
        {
            this.connection.DropTableIfExists(LegacyMigrationTableName);
        }

        private static void OnMigrationsStarted(object sender, MigrationsStartedEventArgs eventArgs)
        {
            // Saves the count for the later "n/total" texts; this first overall report shows only
            // the total, formatted into DatabaseMigrationProgress.
            MigrationCount = eventArgs.PendingMigrationCount;
            AllMigrationsProgress?.Report(string.Format(Strings.DatabaseMigrationProgress, MigrationCount));
        }

        private static void OnMigrationBegan(object sender, MigrationBeganEventArgs eventArgs)
        {
            // Blanks the percentage left by the previous migration before the new one starts
            // reporting.
            SingleMigrationProgress?.Report(string.Empty);
            // MigrationOrder is shifted by one for display, so order 0 with 12 pending migrations
            // reports "1/12".
            AllMigrationsProgress?.Report(string.Format(Strings.DatabaseMigrationProgress, $"{eventArgs.MigrationOrder + 1}/{MigrationCount}"));
        }

        private static void OnMigrationProgressChanged(object sender, MigrationProgressChangedEventArgs eventArgs)
        {
            // Progress is scaled by 100 and formatted with N0, so 0.456 becomes "46 %"; N0 rounds
            // to a whole number and applies the current culture's group separators.
            SingleMigrationProgress?.Report($"{eventArgs.Progress * 100:N0} %");
        }
    }
}
