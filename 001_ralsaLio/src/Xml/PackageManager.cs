/*
 * Drives data exchange through packages. It unzips an incoming package that may need a password,
 * imports the company and its agendas, processes response packages, writes export XML files into a
 * temporary package folder, zips them and records each step in the synchronization history. Shared
 * instance state links the calls: Initialize supplies the test flag and progress reporter used by
 * every import, and UnzipPackage sets PackagePath. InitializeCompany and ProcessResponsePackage
 * set the incoming package number, ProcessResponsePackage sets Log, and the export number is
 * fetched once and reused by all export files and the package name. Failures are mostly logged and
 * rethrown as a SynchronizationException tagged with the affected area.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

using Velsara.Common.Extensions;

using ralsaLio.Constants;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Xml.SerializationServices;
using ralsaLio.Xml.SerializationServices.Documents;

namespace ralsaLio.Xml
{
    public class PackageManager
    {
        /// <summary>
        /// Appended to the package name when CreateZipedPackage writes the zip file.
        /// </summary>
        public static string PackageFileExtension { get; } = ".ralsaLio";

        /// <summary>
        /// Resolved from the container on first access and cached in the backing field below.
        /// </summary>
        protected CompanyRepository CompanyRepository => companyRepository ??
                                                         (companyRepository = ContainerProvider
                                                             .Resolve<CompanyRepository>());

        /// <summary>
        /// Set by Initialize and passed, with ProgressMessage, to every import manager's Process
        /// call, so Initialize must run before any import.
        /// </summary>
        private bool IsTestCompany { get; set; }

        private IProgress<string> ProgressMessage { get; set; }

        /// <summary>
        /// Package number of the incoming data. InitializeCompany sets it, falling back to 1, and
        /// ProcessResponsePackage sets it when the response has a number; the import and
        /// confirmation history records store it.
        /// </summary>
        private int PohodaPackNum { get; set; }

        /// <summary>
        /// The first read asks the history repository for the next export number and caches it. The
        /// package name, every exported XML and the export history record of one PackageManager
        /// therefore share the same number.
        /// </summary>
        private int ExportPackNum => exportPackNum ??
                                     (exportPackNum = ContainerProvider.Resolve<SynchronizationHistoryRepository>().GetNextExportPackageNumber()).Value;

        /// <summary>
        /// Set by UnzipPackage and stored as the log of the import history record.
        /// </summary>
        private string PackagePath { get; set; }

        /// <summary>
        /// Concatenated response XML from ProcessResponsePackage, stored as the log of the
        /// confirmation history record.
        /// </summary>
        private string Log { get; set; }

        /// <summary>
        /// Collects validation messages from the exported XML files; files are still saved when
        /// validation fails.
        /// </summary>
        public string ValidationMessage { get; set; } = string.Empty;

        private CompanyRepository companyRepository;
        private int? exportPackNum;

        public void Initialize(bool isTestCompany, IProgress<string> progressMessage)
        {
            IsTestCompany = isTestCompany;
            ProgressMessage = progressMessage;
        }

        /// <summary>
        /// Unzips into the package temp path and prompts for a password again for as long as the
        /// archive rejects it. Item1 tells whether unzipping succeeded and is false only when the
        /// user cancels the prompt. Item2 is the password in use, taken from the unzip result on
        /// success.
        /// </summary>
        public async Task<Tuple<bool, string>> UnzipPackage(string path, string password)
        {
            var fileService = DependencyService.Get<IFileService>();
            // The archive's file name is shown in the password prompt so the user knows which
            // package is meant.
            var zipFileName = Path.GetFileName(path);

            var firstAttempt = true;
            var warning = string.Empty;

            InvalidZipPasswordException exc;
            do
            {
                try
                {
                    var result = await fileService.Unzip(path, fileService.GetPackageTempPath(), password);
                    PackagePath = result.ZipedFilePath;
                    password = result.Password;

                    exc = null;
                }
                catch(InvalidZipPasswordException e)
                {
                    exc = e;

                    // The first failure only prompts for a password; later failures also report
                    // that the entered password was wrong.
                    if (!firstAttempt)
                    {
                        // On Android and UWP the warning appears inside the next password dialog
                        // and stays set for all further prompts. Other platforms show a separate
                        // dialog first.
                        if (Device.RuntimePlatform.In("Android", "UWP"))
                        {
                            warning = Strings.InvalidPassword2;
                        }
                        else
                        {
                            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.SettingsSecurity,
                                Strings.InvalidPassword, Strings.Ok);
                        }
                    }

                    var result = await DependencyService.Get<IDialogService>().ShowPasswordDialog(
                        Strings.SettingsSecurity,
                        string.Format(Strings.EnterPackagePassword, zipFileName),
                        warning, Strings.Ok, Strings.Cancel);

                    // Cancelling ends the loop and returns false with the password that last
                    // failed.
                    if (!result.Item1)
                    {
                        return new Tuple<bool, string>(false, password);
                    }
                    else
                    {
                        password = result.Item2;
                    }

                    firstAttempt = false;
                }
            } while (exc != null);

            return new Tuple<bool, string>(true, password);
        }

        /// <summary>
        /// Imports the agendas one after another inside ProcessWithoutIndices and appends each
        /// result in call order. ImportAgenda rethrows any failure as a SynchronizationException
        /// tagged with that agenda, so a failure leaves the lambda and the agendas after it in the
        /// list are not imported.
        /// </summary>
        public async Task<SynchronizationResult> InitializeAgendas()
        {
            var synchronizationResult = new SynchronizationResult();

            await ContainerProvider.Resolve<ISingletonConnectionProvider<Database.ICompanyDatabase>>()
                .ProcessWithoutIndices(
                    async () =>
                    {
                        synchronizationResult.Items.Add(await ImportAgenda<AddressBookImportManager>(SynchronizationExceptionType.AdressBook));
                        synchronizationResult.Items.Add(await ImportAgenda<WarehouseDivisionImportManager>(SynchronizationExceptionType.WarehouseDivision));
                        synchronizationResult.Items.Add(await ImportAgenda<WarehouseCategoryImportManager>(SynchronizationExceptionType.WarehouseCategory));
                        synchronizationResult.Items.Add(await ImportAgenda<SellingPriceImportManager>(SynchronizationExceptionType.SellingPrice));
                        synchronizationResult.Items.Add(await ImportAgenda<StockItemImportManager>(SynchronizationExceptionType.StockItem));
                        synchronizationResult.Items.Add(await ImportAgenda<RegistrationNumberImportManager>(SynchronizationExceptionType.RegistrationNumber));
                        synchronizationResult.Items.Add(await ImportAgenda<NumericalSeriesImportManager>(SynchronizationExceptionType.NumericalSeries));
                        synchronizationResult.Items.Add(await ImportAgenda<OperationImportManager>(SynchronizationExceptionType.Operation));
                        synchronizationResult.Items.Add(await ImportAgenda<PaymentMethodImportManager>(SynchronizationExceptionType.PaymentMethod));
                        synchronizationResult.Items.Add(await ImportAgenda<BankAccountImportManager>(SynchronizationExceptionType.BankAccount));
                        synchronizationResult.Items.Add(await ImportAgenda<PaymentMethodAccountingImportManager>(SynchronizationExceptionType.PaymentMethodAccounting));
                    });

            return synchronizationResult;
        }

        /// <summary>
        /// Relies on PackagePath from UnzipPackage and on PohodaPackNum being set beforehand.
        /// </summary>
        public Task SavePackageImportToHistory()
        {
            return SavePackageSyncToHistory(PohodaPackNum, SyncPackageType.Import, PackagePath, SynchronizationExceptionType.LogImportException);
        }

        /// <summary>
        /// Relies on Log and PohodaPackNum, which ProcessResponsePackage sets.
        /// </summary>
        public Task SavePackageResponseToHistory()
        {
            return SavePackageSyncToHistory(PohodaPackNum, SyncPackageType.Confirmation, Log, SynchronizationExceptionType.LogImportException);
        }

        /// <summary>
        /// Uses the cached export number and stores the package name itself as the log.
        /// </summary>
        public Task SavePackageExportToHistory()
        {
            return SavePackageSyncToHistory(ExportPackNum, SyncPackageType.Export, GetPackageName(), SynchronizationExceptionType.LogExportException);
        }

        /// <summary>
        /// Writes the record on a thread-pool task. Any failure is logged and rethrown as a
        /// SynchronizationException of the given type, which reaches whoever awaits the task.
        /// </summary>
        private Task SavePackageSyncToHistory(int packageNumber, SyncPackageType syncPackageType, string log, SynchronizationExceptionType synchronizationExceptionType)
        {
            return Task.Run(() =>
                            {
                                try
                                {
                                    CreateSynchronizationHistoryRecord(packageNumber, syncPackageType, log);
                                }
                                catch (Exception e)
                                {
                                    ExceptionService.LogException(e);
                                    throw new SynchronizationException(synchronizationExceptionType, e);
                                }
                            });
        }

        /// <summary>
        /// Stores the package password for the active company unit and marks the settings as
        /// package-secured. Nothing happens without an active unit and settings, or when the
        /// password is null or empty. The stored value is rewritten only when it differs, and
        /// settings are updated only on the first switch to secured. Exceptions inside the try are
        /// logged and swallowed, but the saved password is loaded before the try, so failures there
        /// reach the caller.
        /// </summary>
        public async Task SavePackagePassword(string password)
        {
            var companyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;
            var settings = CompanyCacheProvider.Settings;

            if (companyUnit != null && settings != null)
            {
                var secureStorageService = ContainerProvider.Resolve<ISecureStorageService>();
                var savedPassword = (await secureStorageService.LoadPackagePasswordAsync(companyUnit.Id))?.Value;
                var isPackageSecured = settings.IsPackageSecured;

                try
                {
                    if (String.IsNullOrEmpty(password))
                    {
                        return;
                    }

                    if (password != savedPassword)
                    {
                        await secureStorageService.SavePackagePasswordAsync(companyUnit.Id, new PackageSecurePassword() { Value = password });
                    }

                    if (!isPackageSecured)
                    {
                        settings.IsPackageSecured = true;
                        ContainerProvider.Resolve<SettingsRepository>().Update(settings);
                    }
                }
                catch (Exception e)
                {
                    ExceptionService.LogException(e);
                }
            }
        }

        /// <summary>
        /// Writes the export XML files into the temp folder named by GetPackageName, one after
        /// another in this order. The identification file is always written. The address book is
        /// written only when its setting is on and partners are pending, documents and their
        /// accounting file only for a non-empty document list, and issue slips only when there are
        /// any.
        /// </summary>
        public async Task CreatePackage(List<Document> documentsList, List<IssueSlip> issueSlips)
        {
            //Vytvoreni identifikacniho souboru
            await CreateIdentificationXmlAsync("Kasa.xml");

            if (CompanyCacheProvider.Settings.CreateCustomerSecured)
            {
                var businessPartners = ContainerProvider.Resolve<BusinessPartnerRepository>().GetBusinessPartnersToSynchronize();

                if (businessPartners.Count > 0)
                {
                    //Vytvoreni adresare AD
                    await CreateAddressBookExportXmlAsync(businessPartners);
                }
            }

            if (documentsList.Any())
            {
                await CreateDocumentsExportXmlAsync<Document, DocumentItem>(documentsList);

                //Vytvoreni adresare ZAUCT
                if (CompanyCacheProvider.Settings.CreateCashRegisterDocSecured)
                {
                    await CreateAccountingExportXmlAsync(documentsList);
                }
            }

            if (issueSlips.Any())
            {
                await CreateDocumentsExportXmlAsync<IssueSlip, IssueSlipItem>(issueSlips);
            }
        }

        /// <summary>
        /// Zips the current package's temp folder into the packages path, named as the package name
        /// plus PackageFileExtension. It uses the stored password of the active company unit, or
        /// null when none is stored. The active company unit must be set, since its Id is read
        /// directly.
        /// </summary>
        public async Task<string> CreateZipedPackage()
        {
            var fileService = DependencyService.Get<IFileService>();
            var packageService = DependencyService.Get<IPackageService>();
            var package = await ContainerProvider.Resolve<ISecureStorageService>().LoadPackagePasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);
            var password = package?.Value;
            var packagesPath = await packageService.GetPackagesPath(true);

            return await Task.Run(async () =>
                               {
                                   return await fileService.ZipFile(fileService.GetPackageTempPath(), GetPackageName(),
                                                             packagesPath, GetPackageName() + PackageFileExtension, password, false);
                               });
        }

        /// <summary>
        /// Stamps the record with the current local time and marks it as a package synchronization.
        /// </summary>
        private void CreateSynchronizationHistoryRecord(int packageNumber, SyncPackageType packageType, string log)
        {
            var syncHistory =
                new SynchronizationHistory
                {
                    Number = packageNumber,
                    Date = DateTimeOffset.Now,
                    SyncType = SyncTypeEnum.Package,
                    PackageType = packageType,
                    Log = log
                };

            ContainerProvider.Resolve<SynchronizationHistoryRepository>().Insert(syncHistory);
        }

        /// <summary>
        /// Runs the company import on a background task and keeps license data across it. The
        /// customer id, license check, validity and hash of the first existing company are captured
        /// first and copied onto the first company after the import. With no earlier company, a
        /// given customerId is set and a fresh license hash is computed from the imported company.
        /// </summary>
        public async Task InitializeCompany(bool checkIdentificationNumber, string customerId = null)
        {
            await Task.Run(async () =>
            {
                try
                {
                    SynchronizationInfo syncInfo = null;
                    // A database with no company yet yields null, and then nothing is carried
                    // over.
                    var companyToImport = CompanyRepository.GetQuery().ToList().FirstOrDefault();
                    if (companyToImport != null)
                    {
                        syncInfo = new SynchronizationInfo
                        {
                            CustomerId = companyToImport.CustomerId,
                            LastLicenseCheck = companyToImport.LastLicenseCheck,
                            LicenseValidTo = companyToImport.LicenseValidTo,
                            LicenseHash = companyToImport.LicenseHash
                        };
                    }

                    var companyImportManager = new CompanyImportManager();

                    if (!checkIdentificationNumber)
                    {
                        companyImportManager.SkipUnitIdentification();
                    }

                    await companyImportManager.Process(IsTestCompany, ProgressMessage);

                    // First throws if the import left no company, and the exception lands in the
                    // generic catch below.
                    var company = CompanyRepository.GetQuery().ToList().First();

                    if (syncInfo != null)
                    {
                        company.CustomerId = syncInfo.CustomerId;
                        company.LastLicenseCheck = syncInfo.LastLicenseCheck;
                        company.LicenseValidTo = syncInfo.LicenseValidTo;
                        company.LicenseHash = syncInfo.LicenseHash;
                        CompanyRepository.InsertOrUpdate(company);
                    }
                    else if(customerId != null)
                    {
                        company.CustomerId = customerId;
                        company.LicenseHash = company.GetLicenseHashAsString();
                        CompanyRepository.InsertOrUpdate(company);
                    }

                    // Defaults to 1 when the import supplied no package number.
                    PohodaPackNum = companyImportManager.PohodaPackNum ?? 1;
                }
                catch (DuplicateCompanyUnitException)
                {
                    // Rethrown unchanged so callers can handle a duplicate unit separately.
                    throw;
                }
                catch (Exception e)
                {
                    // Exceptions other than SynchronizationException are logged. A
                    // SynchronizationException containing InitPackageUsedForTestCompany is
                    // rethrown as it is, and every other exception is wrapped in a Company-type
                    // SynchronizationException.
                    if (!(e is SynchronizationException))
                    {
                        ExceptionService.LogException(e);
                    }
                    else if (((SynchronizationException) e).IsOrContainsType(
                             SynchronizationExceptionType.InitPackageUsedForTestCompany))
                    {
                        throw;
                    }

                    throw new SynchronizationException(SynchronizationExceptionType.Company, e);
                }
            });
        }

        /// <summary>
        /// Creates a fresh import manager for each call and returns its result. Only exceptions
        /// that are not already a SynchronizationException are logged here, but every exception is
        /// wrapped with the agenda's type.
        /// </summary>
        private async Task<SynchronizationResultDetail> ImportAgenda<TImportManager>(SynchronizationExceptionType synchronizationExceptionType)
            where TImportManager : IPhImportManager, new()
        {
            try
            {
                return await new TImportManager().Process(IsTestCompany, ProgressMessage);
            }
            catch (Exception e)
            {
                if (!(e is SynchronizationException))
                {
                    ExceptionService.LogException(e);
                }

                throw new SynchronizationException(synchronizationExceptionType, e);
            }
        }

        public void DeleteTempDirectory()
        {
            var fileService = DependencyService.Get<IFileService>();
            // Removes the file service's temp directory.
            fileService.DeleteDir(fileService.TempPath);
        }

        #region Export methods
        /// <summary>
        /// Builds the identification XML for the current export number, appends any validation
        /// message, saves the file in the package folder and returns the saved file path.
        /// </summary>
        private Task<string> CreateIdentificationXmlAsync(string xmlName)
        {
            return Task.Run(async () =>
            {
                var xDocument = ContainerProvider.Resolve<IMKasaXmlSerializationService>()
                                                 .GetXmlKasa(ExportPackNum, true);

                var xmlService = DependencyService.Get<IXmlService>();
                var xmlMessage = xmlService.Validate(xDocument);
                if (!xmlService.IsValid)
                {
                    // Appended with no separator, whereas document messages add a newline when
                    // text is already present.
                    ValidationMessage += xmlMessage;
                }

                var fileService = DependencyService.Get<IFileService>();
                var filePath = await fileService.SaveXmlAsFile(Path.Combine(fileService.GetPackageTempPath(), GetPackageName()), xmlName, xDocument);

                return filePath;
            });
        }

        /// <summary>
        /// Serializes the documents into one or more XML documents and saves each as a numbered
        /// file in the service's folder inside the package folder. Files are numbered from 1 with
        /// at least three digits: index 0 gives 001.xml, index 11 gives 012.xml and index 999 gives
        /// 1000.xml.
        /// </summary>
        private Task<List<string>> CreateDocumentsExportXmlAsync<TDocument, TDocumentItem>(IEnumerable<TDocument> documentsList)
            where TDocument : DocumentBase<TDocumentItem>
            where TDocumentItem : DocumentItemBase, new()
        {
            return Task.Run(async () =>
                            {
                                var resultPaths = new List<string>();

                                var constructionService =
                                    ContainerProvider
                                        .Resolve<IDocumentXmlSerializationService<TDocument, TDocumentItem>>();

                                var xDocuments = constructionService.GetXmlDocuments(documentsList,
                                                                                     ExportPackNum, false);

                                for (int i = 0; i < xDocuments.Count; i++)
                                {
                                    var xmlService = DependencyService.Get<IXmlService>();
                                    var xmlMessage = xmlService.Validate(xDocuments[i]);
                                    if (!xmlService.IsValid)
                                    {
                                        // A newline separates this message from earlier ones; the
                                        // invalid file is still saved below.
                                        if (!String.IsNullOrEmpty(ValidationMessage))
                                        {
                                            ValidationMessage += Environment.NewLine;
                                        }

                                        ValidationMessage += xmlMessage;
                                    }

                                    var fileService = DependencyService.Get<IFileService>();
                                    var filePath = await
                                        fileService.SaveXmlAsFile(
                                                                  Path.Combine(fileService.GetPackageTempPath(),
                                                                               GetPackageName(),
                                                                               constructionService.FolderName),
                                                                  (i + 1).ToString("D3") + ".xml", xDocuments[i]);

                                    resultPaths.Add(filePath);
                                }

                                return resultPaths;
                            });
        }

        /// <summary>
        /// Writes the single accounting file ZAUCT/001.xml and passes the day-by-day accounting
        /// setting to the serializer.
        /// </summary>
        private Task<string> CreateAccountingExportXmlAsync(IEnumerable<Document> documentsList)
        {
            return Task.Run(async () =>
                            {
                                var xDocument = ContainerProvider
                                                .Resolve<ISaleVoucherXmlSerializationService>()
                                                .GetXmlAccounting(documentsList, ExportPackNum, CompanyCacheProvider.Settings.AccountDayByDaySecured);

                                var fileService = DependencyService.Get<IFileService>();
                                var filePath = await
                                    fileService.SaveXmlAsFile(
                                                              Path.Combine(fileService.GetPackageTempPath(),
                                                                           GetPackageName(),
                                                                           "ZAUCT"), "001.xml", xDocument);

                                return filePath;
                            });
        }

        /// <summary>
        /// Writes the pending business partners as the single address book file AD/001.xml.
        /// </summary>
        private Task<string> CreateAddressBookExportXmlAsync(List<BusinessPartner> businessPartners)
        {
            return Task.Run(async () =>
                            {
                                var xDocument = ContainerProvider
                                                .Resolve<IBusinessPartnerXmlSerializationService>()
                                                .GetBusinessPartnerXml(businessPartners, ExportPackNum);

                                var fileService = DependencyService.Get<IFileService>();
                                var filePath = await
                                    fileService.SaveXmlAsFile(
                                                              Path.Combine(fileService.GetPackageTempPath(),
                                                                           GetPackageName(),
                                                                           "AD"),
                                                              "001.xml", xDocument);

                                return filePath;
                            });
        }

        public string GetPackageName()
        {
            // Joins the active company's cash box name, the fixed 2PH_ part and the export number
            // padded to at least three digits. Cash box K1 with number 7 gives K12PH_007, and
            // number 1234 gives K12PH_1234. The first call fixes the export number for this
            // instance.
            return $"{CompanyCacheProvider.ActiveCompany.CashBoxName}2PH_{ExportPackNum:D3}";
        }

        #endregion

        /// <summary>
        /// Imports the response package, then reads the responses for the address book, sale
        /// vouchers and issue slips, adding their results in that order.
        /// </summary>
        public async Task<SynchronizationResult> ProcessResponsePackage()
        {
            var synchronizationResult = new SynchronizationResult();

            await Task.Run(async () =>
            {
                var responseImportManager = new ResponseImportManager();
                await responseImportManager.Process(IsTestCompany, ProgressMessage);

                // Without a number in the response, the previous PohodaPackNum is kept.
                if (responseImportManager.PohodaPackNum.HasValue)
                {
                    PohodaPackNum = responseImportManager.PohodaPackNum.Value;
                }

                var addressBookManager = new AddressBookImportManager();
                var responseAddressBook = addressBookManager.ProcessImportResponse();
                synchronizationResult.Items.Add(responseAddressBook);

                var responseSaleVoucherImportManager = new ResponseSaleVoucherImportManager();
                var responseDocuments = responseSaleVoucherImportManager.ProcessImportResponse();
                synchronizationResult.Items.Add(responseDocuments);

                var responseIssueSlipImportManager = new ResponseIssueSlipImportManager();
                var responseIssueSlips = responseIssueSlipImportManager.ProcessImportResponse();
                synchronizationResult.Items.Add(responseIssueSlips);

                // Only the sale voucher and issue slip response XML go into the log that
                // SavePackageResponseToHistory stores.
                Log = responseSaleVoucherImportManager.Xml + responseIssueSlipImportManager.Xml;
            });
            return synchronizationResult;
        }
    }
}
