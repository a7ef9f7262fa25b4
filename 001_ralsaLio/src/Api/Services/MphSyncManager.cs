/*
 * Runs one full synchronization with the server. Initialize must be called first to supply
 * credentials, the progress reporter and a fresh result. Synchronize logs in if needed, stores the
 * user and checks for duplicated company units. Then, inside the company database's
 * ProcessWithoutIndices call, it exports the local address book and documents before importing the
 * company, each agenda and the documents, in a fixed order. Each step is wrapped so that a failure
 * surfaces as a SynchronizationException tagged with that step's type, and this stops all later
 * steps. Results from exports and agenda imports are collected in SynchronizationResult.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.Api.Services.Interfaces;
using ralsaLio.AppProperties;
using ralsaLio.Constants.Xml;
using ralsaLio.Database;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.MultiUnitSupport.Duplication;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Xml;

namespace ralsaLio.Api.Services
{
	public class MphSyncManager
	{
		/// <summary>
		/// Created anew by Initialize. Exports and agenda imports add their details here; the
		/// company and document imports do not.
		/// </summary>
		protected SynchronizationResult SynchronizationResult;

		SynchronizationInfo SynchronizationInfo
		{
			get;
			set;
		}

		IProgress<string> ProgressMessage
		{
			get;
			set;
		}

		public int DeletedDocumentsCount { get; private set; }

		public void Initialize(SynchronizationInfo synchronizationInfo, IProgress<string> progressMessage)
		{
			SynchronizationInfo = synchronizationInfo;
			SynchronizationResult = new SynchronizationResult();
			ProgressMessage = progressMessage;
		}

		public async Task<SynchronizationResult> Synchronize()
		{
			// Login must succeed before the user is saved and before ResolveCompanyUnitDuplication
			// reads MphUserProvider.CurrentUser.
			await EnsureAuthenticatedUser();
			await ContainerProvider.Resolve<IApiAuthenticationService>().SaveLoggedUserToApplicationProperty();
			EventSystem.Publish<UserNameChangedEvent>();

			ResolveCompanyUnitDuplication();

			// The whole export and import sequence runs inside this call;
			// SaveApplicationProperties runs only if it finishes without throwing.
			await ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>().ProcessWithoutIndices(async () =>
			{
				await ExecuteSynchronization();
			});

			await SaveApplicationProperties();

			return SynchronizationResult;
		}

		async Task EnsureAuthenticatedUser()
		{
			var apiService = ContainerProvider.Resolve<IApiAuthenticationService>();
			var isAuthenticated = await apiService.GetIsAuthenticated();

			if (!isAuthenticated)
			{
				// Login runs only when the service reports no authenticated session, so a session
				// that is still valid skips it.
				var loginResponse = await apiService.Login(SynchronizationInfo.MphUserName, SynchronizationInfo.MphPassword);
				if (!loginResponse.Successful)
				{
					// A wrong user or password, or a required two-factor step, surfaces as
					// UnauthenticatedException. Any other login failure becomes a
					// connection-failed SynchronizationException carrying the extended API error
					// text.
					if (loginResponse.UserDoesNotExistOrPasswordIsWrong || loginResponse.TwoFactorAuthenticationRequired)
					{
						throw new UnauthenticatedException(loginResponse.Message);
					}

					var loginErrorMessage = MphSynchronizationHelper.GetExtendedApiError(loginResponse.Message);
					throw new SynchronizationException(SynchronizationExceptionType.MPohodaConnectionFailed, loginErrorMessage);
				}
			}
		}

		void ResolveCompanyUnitDuplication()
		{
			IMphCompanyUnitDuplicationChecker companyUnitDuplicationChecker = ContainerProvider.Resolve<IMphCompanyUnitDuplicationChecker>();
			IActiveCompanyUnitCache activeCompanyUnitCache = ContainerProvider.Resolve<IActiveCompanyUnitCache>();
			// This reads MphUserProvider.CurrentUser and the active company unit, so both must be
			// set here.
			companyUnitDuplicationChecker.ThrowIfExistsCompanyUnitDuplication(activeCompanyUnitCache.ActiveCompanyUnit.CompanyId, MphUserProvider.CurrentUser.Guid);
		}

		async Task ExecuteSynchronization()
		{
			// Task.Run moves the chain onto the thread pool. The steps still run one after
			// another, and the first exception skips every later step.
			await Task.Run(async () =>
			{
				// Exports run first, so local changes are sent before server data is imported. The
				// Document and IssueSlip exception types tag both the export and the import of the
				// same manager.
				await ExportAddressBook();
				await ExportDocuments<SaleVoucherMphSyncManager>(SynchronizationExceptionType.Document);
				await ExportDocuments<IssueSlipMphSyncManager>(SynchronizationExceptionType.IssueSlip);

				await ImportCompany();
				await ImportAgenda<NumericalSeriesMphImportManager>(SynchronizationExceptionType.NumericalSeries);
				await ImportAgenda<AddressBookMphImportManager>(SynchronizationExceptionType.AdressBook);
				await ImportAgenda<PaymentMethodMphImportManager>(SynchronizationExceptionType.PaymentMethod);
				await ImportAgenda<BankAccountMphImportManager>(SynchronizationExceptionType.BankAccount);
				await ImportAgenda<SellingPricesMphImportManager>(SynchronizationExceptionType.SellingPrice);
				await ImportAgenda<WarehouseDivisionMphImportManager>(SynchronizationExceptionType.WarehouseDivision);
				await ImportAgenda<StockItemMphImportManager>(SynchronizationExceptionType.StockItem);
				await ImportAgenda<RegistrationNumberMphImportManager>(SynchronizationExceptionType.RegistrationNumber);
				await ImportAgenda<CentreMphImportManager>(SynchronizationExceptionType.CostCentre);
				await ImportAgenda<PaymentMethodAccountingMphImportManager>(SynchronizationExceptionType.PaymentMethodAccounting);
				await ImportAgenda<OperationMphImportManager>(SynchronizationExceptionType.Operation);
				await ImportDocuments<SaleVoucherMphSyncManager>(SynchronizationExceptionType.Document);
				await ImportDocuments<IssueSlipMphSyncManager>(SynchronizationExceptionType.IssueSlip);
			});
		}

		static async Task SaveApplicationProperties()
		{
			// Stores whether the current user is an admin and clears MphNewIsAdmin by saving null.
			await ApplicationProperty.SavePropertyValueAsync("MphCurrentIsAdmin", MphUserProvider.CurrentUser.IsAdmin);
			await ApplicationProperty.SavePropertyValueAsync("MphNewIsAdmin", null);
		}

		async Task ExportAddressBook()
		{
			await TryExecuteSynchronization(async () =>
			{
				var addressBookMphExportManager = new AddressBookMphExportManager();
				addressBookMphExportManager.Initialize(SynchronizationInfo);
				await addressBookMphExportManager.SendChanges();
				await addressBookMphExportManager.SendDeletes();
			}, SynchronizationExceptionType.AdressBook);
		}

		async Task ExportDocuments<TExportManager>(SynchronizationExceptionType synchronizationExceptionType) where TExportManager : IDocumentMphExportManager, new()
		{
			await TryExecuteSynchronizationWithSynchronizationExceptionCatching(async () =>
			{
				var exportManager = new TExportManager();
				exportManager.Initialize(SynchronizationInfo);

				var syncResult = await exportManager.ProcessExportAsync(ProgressMessage);
				SynchronizationResult.Items.Add(syncResult);
			}, synchronizationExceptionType);
		}

		async Task ImportCompany()
		{
			await TryExecuteSynchronizationWithSynchronizationExceptionCatching(async () =>
			{
				var importManager = new CompanyMphImportManager();
				importManager.Initialize(SynchronizationInfo);
				// Unlike the agenda imports, this result is not added to SynchronizationResult.
				await importManager.ProcessImportAsync(ProgressMessage);
			}, SynchronizationExceptionType.Company);
		}

		async Task ImportAgenda<TImportManager>(SynchronizationExceptionType synchronizationExceptionType) where TImportManager : IMphImportManager, new()
		{
			await TryExecuteSynchronization(async () =>
			{
				var importManager = new TImportManager();
				importManager.Initialize(SynchronizationInfo);

				var syncResult = await importManager.ProcessImportAsync(ProgressMessage);
				SynchronizationResult.Items.Add(syncResult);
			}, synchronizationExceptionType);
		}

		async Task ImportDocuments<TImportManager>(SynchronizationExceptionType synchronizationExceptionType) where TImportManager : IDocumentMphImportManager, new()
		{
			await TryExecuteSynchronizationWithSynchronizationExceptionCatching(async () =>
			{
				var importManager = new TImportManager();
				importManager.Initialize(SynchronizationInfo);
				await importManager.ProcessImportAsync(ProgressMessage);
			}, synchronizationExceptionType);
		}

		// ReSharper disable once UnusedMethodReturnValue.Local
		async Task TryExecuteSynchronization(Func<Task> synchronizationFunc, SynchronizationExceptionType synchronizationExceptionType)
		{
			// Any exception, including an existing SynchronizationException, is logged and wrapped
			// in a new SynchronizationException of the given type. The address book export and the
			// agenda imports use this wrapper.
			try
			{
				await synchronizationFunc();
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				throw new SynchronizationException(synchronizationExceptionType, ex);
			}
		}

		// ReSharper disable once UnusedMethodReturnValue.Local
		async Task TryExecuteSynchronizationWithSynchronizationExceptionCatching(Func<Task> synchronizationFunc, SynchronizationExceptionType synchronizationExceptionType)
		{
			// Exports, the company import and document imports use this wrapper. A
			// SynchronizationException from the step is rewrapped as SynchronizationFailed without
			// logging; any other exception is logged and wrapped with the step's type.
			try
			{
				await synchronizationFunc();
			}
			catch (SynchronizationException syncEx)
			{
				throw new SynchronizationException(SynchronizationExceptionType.SynchronizationFailed, syncEx);
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				throw new SynchronizationException(synchronizationExceptionType, ex);
			}
		}
	}
}
