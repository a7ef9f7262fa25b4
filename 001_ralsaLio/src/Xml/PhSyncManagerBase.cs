/*
 * Runs a synchronization as an ordered list of steps, each a delegate paired with the exception
 * type to report when it fails. Initialize must be called before Synchronize, because it sets the
 * sync info, the progress reporter and a new result object. Synchronize awaits the steps one at a
 * time inside the company database provider's ProcessWithoutIndices call and adds each step's
 * result detail to the result. Each import step creates a new import manager and passes it the
 * shared sync info, the unit-identification flag and the progress reporter.
 */
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Xml.ExportManagers.Documents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Services;
using Document = ralsaLio.Models.Documents.SaleVoucher.Document;
using ralsaLio.Constants.Xml;
using ralsaLio.Utils;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Database;

namespace ralsaLio.Xml
{
    public abstract class PhSyncManagerBase
    {
        /// <summary>
        /// Passed unchanged to every import manager started through SynchronizeAgenda.
        /// </summary>
        protected abstract bool IsUnitIdentificationSkipped { get; }
        protected SynchronizationInfo SynchronizationInfo { get; private set; }
        protected IProgress<string> ProgressMessage { get; set; }
        protected SynchronizationResult SynchronizationResult { get; set; }

        /// <summary>
        /// Calling this again replaces the result, so a reused instance starts with an empty
        /// result.
        /// </summary>
        public void Initialize(SynchronizationInfo synchronizationInfo, IProgress<string> progressMessage)
        {
            SynchronizationInfo = synchronizationInfo;
            ProgressMessage = progressMessage;
            SynchronizationResult = new SynchronizationResult();
        }

        /// <summary>
        /// Steps are awaited in sequence; the first step that throws ends the loop, its exception
        /// propagates, and no result is returned.
        /// </summary>
        public virtual async Task<SynchronizationResult> Synchronize()
        {
            await ContainerProvider
                .Resolve<ISingletonConnectionProvider<ICompanyDatabase>>()
                .ProcessWithoutIndices(async () =>
                {
                    var agendasToSynchronization = GetAgendasToSynchronization();

                    foreach (var agenda in agendasToSynchronization)
                    {
                        await TrySynchronizeAgenda(agenda);
                    }

                });

            return SynchronizationResult;
        }

        /// <summary>
        /// Payment methods and bank accounts come before payment method accountings because the
        /// accounting import looks up both by PhId in the database.
        /// </summary>
        protected virtual List<SynchronizeAgendaContainer> GetAgendasToSynchronization()
        {
            return new List<SynchronizeAgendaContainer>
            {
                new SynchronizeAgendaContainer(SynchronizeAddressBook, SynchronizationExceptionType.AdressBook),
                new SynchronizeAgendaContainer(SynchronizePaymentMethods, SynchronizationExceptionType.PaymentMethod),
                new SynchronizeAgendaContainer(SynchronizeBankAccounts, SynchronizationExceptionType.BankAccount),
                new SynchronizeAgendaContainer(SynchronizePaymentMethodAccountings, SynchronizationExceptionType.PaymentMethodAccounting),
                new SynchronizeAgendaContainer(SynchronizeOperations, SynchronizationExceptionType.Operation),
                new SynchronizeAgendaContainer(SynchronizeNumericalSeries, SynchronizationExceptionType.NumericalSeries),
                new SynchronizeAgendaContainer(SynchronizeSellingPrices, SynchronizationExceptionType.SellingPrice),
                new SynchronizeAgendaContainer(SynchronizeWarehouseDivisions, SynchronizationExceptionType.WarehouseDivision),
                new SynchronizeAgendaContainer(SynchronizeWarehouseCategories, SynchronizationExceptionType.WarehouseCategory),
                new SynchronizeAgendaContainer(SynchronizeStockItems, SynchronizationExceptionType.StockItem),
                new SynchronizeAgendaContainer(SynchronizeRegistrationNumbers, SynchronizationExceptionType.RegistrationNumber)
            };
        }

        /// <summary>
        /// On success the step's detail is added to the result. DuplicateCompanyUnitException is
        /// rethrown unchanged. Any other exception is wrapped in a SynchronizationException
        /// carrying the step's type; exceptions already of that type are wrapped without being
        /// logged.
        /// </summary>
        protected async Task TrySynchronizeAgenda(SynchronizeAgendaContainer synchronizeAgenda)
        {
            try
            {
                // Task.Run executes the step on the thread pool instead of the caller's context.
                var result = await Task.Run(async () =>
                {
                    return await synchronizeAgenda.SynchronizeAgenda();
                });

                SynchronizationResult.Items.Add(result);
            }
            catch (DuplicateCompanyUnitException)
            {
                throw;
            }
            catch (Exception exception)
            {
                if (!(exception is SynchronizationException))
                {
                    ExceptionService.LogException(exception);
                }
                throw new SynchronizationException(synchronizeAgenda.ExceptionType, exception);
            }
        }

        /// <summary>
        /// Protected and absent from the base list, so derived classes decide where the company
        /// import goes.
        /// </summary>
        protected async Task<SynchronizationResultDetail> SynchronizeCompany()
        {
            return await SynchronizeAgenda(new CompanyImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeAddressBook()
        {
            return await SynchronizeAgenda(new AddressBookImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizePaymentMethods()
        {
            return await SynchronizeAgenda(new PaymentMethodImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeBankAccounts()
        {
            return await SynchronizeAgenda(new BankAccountImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizePaymentMethodAccountings()
        {
            return await SynchronizeAgenda(new PaymentMethodAccountingImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeOperations()
        {
            return await SynchronizeAgenda(new OperationImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeNumericalSeries()
        {
            return await SynchronizeAgenda(new NumericalSeriesImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeSellingPrices()
        {
            return await SynchronizeAgenda(new SellingPriceImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeWarehouseDivisions()
        {
            return await SynchronizeAgenda(new WarehouseDivisionImportManager());
        }

        private async Task<SynchronizationResultDetail> SynchronizeWarehouseCategories()
        {
            return await SynchronizeAgenda(new WarehouseCategoryImportManager());
        }

        /// <summary>
        /// Virtual so derived classes can replace the stock item import; the registration number
        /// step below works the same way.
        /// </summary>
        protected virtual async Task<SynchronizationResultDetail> SynchronizeStockItems()
        {
            return await SynchronizeAgenda(new StockItemImportManager());
        }

        protected virtual async Task<SynchronizationResultDetail> SynchronizeRegistrationNumbers()
        {
            return await SynchronizeAgenda(new RegistrationNumberImportManager());
        }

        /// <summary>
        /// Every import step ends here, so all managers receive the same sync info, flag and
        /// progress reporter.
        /// </summary>
        protected async Task<SynchronizationResultDetail> SynchronizeAgenda<TEntity>(ImportManagerBase<TEntity> importManager) where TEntity : EntityBase, IPhSync, new()
        {
            return await importManager.ProcessServerImportAsync(this.SynchronizationInfo, IsUnitIdentificationSkipped, ProgressMessage);
        }

        /// <summary>
        /// Pairs a step's delegate with the exception type TrySynchronizeAgenda reports when that
        /// step fails.
        /// </summary>
        protected class SynchronizeAgendaContainer
        {
            public Func<Task<SynchronizationResultDetail>> SynchronizeAgenda { get; }
            public SynchronizationExceptionType ExceptionType { get; }

            public SynchronizeAgendaContainer(Func<Task<SynchronizationResultDetail>> synchronizeAgenda, SynchronizationExceptionType exceptionType)
            {
                SynchronizeAgenda = synchronizeAgenda;
                ExceptionType = exceptionType;
            }
        }
    }
}
