/*
 * Sends a sale voucher to EET registration and, when the company synchronizes with mPohoda, keeps
 * the server copy in step. SendDocumentToEet reloads the voucher's payments and checks whether EET
 * applies on the voucher's date. In mPohoda mode it may merge the voucher with its server version
 * and write it to the server before and after registration. It then saves the voucher locally
 * through the sale voucher repository. The EET client, payment method flags, repository and
 * settings are each obtained on first use and then kept for the lifetime of the service instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Helpers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils.Extensions;
using ralsaLio.Xml;
using Velsara.Common.Exceptions;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Services.Eet
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	public class EetSendingService : IEetSendingService
	{
		List<PaymentMethodEetFlag>? paymentMethodEetFlags;

		/// <summary>
		/// Loaded from the payment method repository on first access and reused afterwards. It is
		/// passed to ComputeEetProperties on every send.
		/// </summary>
		private List<PaymentMethodEetFlag> PaymentMethodEetFlags
			=> paymentMethodEetFlags ??= Providers.ContainerProvider.Resolve<PaymentMethodRepository>().GetPaymentMethodEetFlags().ToList();

		RalsaLioEetClient EetClient { get; set; } = null!;

		SaleVoucherRepository? saleVoucherRepository;
		SaleVoucherRepository SaleVoucherRepository
			=> saleVoucherRepository ??= Providers.ContainerProvider.Resolve<SaleVoucherRepository>();

		Settings? settings;
		Settings Settings => settings ??= CompanyCacheProvider.Settings;

		/// <summary>
		/// If creation throws, the exception is logged and rethrown and EetClient stays null, so
		/// the next call tries to create the client again. After a success the same client is
		/// reused.
		/// </summary>
		private async Task<RalsaLioEetClient> GetEetClient()
		{
			try
			{
				return EetClient ??= await RalsaLioEetClient.Create();
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);
				throw;
			}
		}

		public async Task<EetSendingResultEnum> SendDocumentToEet(Document document, bool silentMode = false)
		{
			try
			{
				// Clearing before the reload keeps payments the object already holds from being
				// doubled.
				document.Payments.Clear();

				// Je mozne, ze uzivatel z seznamu odesila dokument ve stavu Waiting, nebo Error
				// Je nutne podokladat detail dokumentu, aby jej bylo mozne OK odeslat
				document.Payments.AddRange(SaleVoucherRepository.GetDocumentPayments(document.Id));

				// Je nutne odeslat i v pripade, ze jeste nemam nastaven typ komunikace jako mPohoda
				// Pokud je mImpuls Offline, tak se to odesle JenEET a synchronizovano s PH se to odesle az pozdeji, pokud uz na PH je
				if (!RalsaLioEetClient.IsEetUsed(document.Date))
				{
					// Returns before any server contact or local save, so the only change to the
					// voucher is its reloaded payments.
					return EetSendingResultEnum.WasNotSent;
				}

				var sendDocumentToMph = false;
				SaleVoucherMphSyncManager? saleVoucherMphSyncManager = null;
				// Only the mPohoda sync type consults the server. An online numerical series means
				// the voucher must also be written to the server. If the server version cannot be
				// fetched in that case, sending is cancelled rather than done only locally.
				if (Settings.SyncType == SyncTypeEnum.MPohoda)
				{
					var numericalSeriesMph = Providers.ContainerProvider.Resolve<NumericalSeriesMphRepository>().GetActiveNumericalSerie(document.Date.DateTime, document.DocumentType);
					// Pokud uz je nyni v mPohode eet odeslane, neposilam to, jen si to stahnu
					var isNumericalSerieOnline = numericalSeriesMph is not null && numericalSeriesMph.IsOnline;
					if (isNumericalSerieOnline)
					{
						sendDocumentToMph = true;
					}
					saleVoucherMphSyncManager = new();
					saleVoucherMphSyncManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

					// A server copy that is deleted, read-only or already sent successfully
					// cancels the send with a dialog, which silent mode suppresses. Otherwise the
					// server copy replaces the local object for the rest of the method, including
					// the final local save.
					var syncServerDocument = await saleVoucherMphSyncManager.CheckAndMergeDocumentWithServerVersion(document, loadItems: true);
					if (syncServerDocument != null)
					{
						if (syncServerDocument.IsDeleted)
						{
							return await DisplayServerVersionError(silentMode, Strings.DocumentWasDeleted);
						}
						if (syncServerDocument.IsReadOnly)
						{
							return await DisplayServerVersionError(silentMode, Strings.DocumentSynchronizedWithPh);
						}
						if (syncServerDocument.EetStatus.In(DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning))
						{
							return await DisplayServerVersionError(silentMode, Strings.DocumentAlreadySent);
						}
						document = syncServerDocument;
						sendDocumentToMph = true;
					}
					else if (isNumericalSerieOnline)
					{
						return await DisplayServerVersionError(silentMode, Strings.CannotCheckServerVersion);
					}
				}

				if (sendDocumentToMph)
				{
					// Navysim stav, protoze po odeslani do eetu to muze krasne spadnout, chci mit jasno, ze uz se to odeslalo
					document.EetStatus = DocumentEetStatusEnum.Waiting;
					// The returned server copy replaces the local object, so registration works
					// with the version the server now holds.
					document = await saleVoucherMphSyncManager!.ActualizeDocumentEetInformationOnServer(document);
				}

				var eetClient = await GetEetClient();
				// When the computation is not OK, registration is skipped, but the voucher is
				// still written to the server and saved locally. The result is then decided by
				// IsEetError.
				var eetPropertyComputationResult = eetClient.ComputeEetProperties(document, PaymentMethodEetFlags);
				if (eetPropertyComputationResult.IsOk)
				{
					// A certificate that differs from the one recorded for the voucher needs
					// explicit confirmation. This dialog appears even in silent mode, and
					// answering No returns SendingCanceled without a local save.
					if (eetClient.IsDocumentCertificateMatchedWithCurrentCertificate(document))
					{
						await eetClient.RegisterEet(eetPropertyComputationResult);
					}
					else // byl zmenen certifikat, je pozadovano potvrzeni odeslani
					{
						if (!(await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.EetConfirmSending,
							string.Format(Strings.EetConfirmCertificateChanged, document.DocumentNumber),
							Strings.Yes,
							Strings.No)))
						{
							return EetSendingResultEnum.SendingCanceled;
						}

						await eetClient.RegisterEet(eetPropertyComputationResult);
					}
				}

				if (sendDocumentToMph)
				{
					// The second server update carries the state left by registration back to the
					// server.
					document = await saleVoucherMphSyncManager!.ActualizeDocumentEetInformationOnServer(document);
				}
			}
			catch (UnauthenticatedException ex) // odeslani do mPohoda
			{
				// A failed mPohoda authentication shows the error and opens the login page. The
				// exception is then rethrown, so the caller still sees the failure and nothing is
				// saved locally.
				await ex.ShowException();
				await App.OpenLoginPage();
				throw;
			}
			catch (NotEnoughRightsException ex) // odeslani do mPohoda
			{
				// Silent mode suppresses only the message; the exception still propagates.
				if (!silentMode)
				{
					await ex.ShowException();
				}
				throw;
			}
			catch (AppException ex) when (ex.ExceptionType == "EetCertificateAccessDenied")
			{
				// The handler gets the current object, which may already be the server copy. The
				// exception is rethrown afterwards.
				RalsaLioEetClient.HandleEetCertificateAccessDenied(document);
				throw;
			}
			// Reached only when no exception escaped; any other exception type propagates without
			// this local save.
			SaleVoucherRepository.UpdateDocument(document);
			return document.IsEetError ? EetSendingResultEnum.WasNotSent : EetSendingResultEnum.Sent;
		}

		/// <summary>
		/// Shows an error dialog unless in silent mode, and always reports SendingCanceled. Each
		/// server-version rejection goes through here.
		/// </summary>
		async Task<EetSendingResultEnum> DisplayServerVersionError(bool silentMode, string message)
		{
			if (!silentMode)
			{
				await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, message, Strings.Ok);
			}
			return EetSendingResultEnum.SendingCanceled;
		}
	}
}
