/*
 * Adds a single "send to EET" action to the sale voucher detail toolbar, ahead of the inherited
 * items. The command's can-execute check looks at the user's rights, whether a document is loaded,
 * whether EET applies on the document's date, the EET status and the payment terminal statuses.
 * Sending works on the shared Document property: it creates a fresh EET client, and with MPohoda
 * sync it first merges the document with the server copy and pushes its EET state before and after
 * registration. It then saves the document locally. The finally block publishes change events,
 * refreshes the command and restores the busy and tab state, and only after that is a caught error
 * shown. SetPaymentMethods supplies the list that ComputeEetProperties receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api;
using ralsaLio.Api.Services;
using ralsaLio.Api.Services.DocumentManagers;
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Events.Payloads;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Xml;
using Prism.Commands;
using Velsara.Common.Exceptions;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    class SaleVoucherDetailActionToolbarProvider : DocumentDetailActionToolbarProviderBase<Document, DocumentItem>
    {
        #region Custom properties

        /// <summary>
        /// Casts the base repository, so this provider only works when the base was given a
        /// SaleVoucherRepository; any other repository type makes the cast throw.
        /// </summary>
        private SaleVoucherRepository SaleVoucherRepository => (SaleVoucherRepository)DocumentRepository;

        /// <summary>
        /// Replaced on every send by InitializeEetClient, so no client state carries over between
        /// sends.
        /// </summary>
        private RalsaLioEetClient EetClient { get; set; }
        /// <summary>
        /// Stays null until SetPaymentMethods is called, and is passed as is to
        /// ComputeEetProperties.
        /// </summary>
        private List<PaymentMethod> PaymentMethods { get; set; }

        #endregion

        #region Custom commands

        private DelegateCommand sendDocumentCommand;
        /// <summary>
        /// Created once and reused, so the toolbar item and every RaiseCanExecuteChanged call share
        /// the same instance.
        /// </summary>
        public DelegateCommand SendDocumentCommand => sendDocumentCommand ??
                                                      (sendDocumentCommand = new DelegateCommand(ExecuteSendDocument, CanExecuteSendDocumentCommand));

        /// <summary>
        /// The checks run in order and the first one that fails disables the command.
        /// </summary>
        private bool CanExecuteSendDocumentCommand()
        {
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                return false;
            }

            if (Document == null)
            {
                return false;
            }

            // Whether EET applies is decided from the document's date, not from the current date.
            if (!RalsaLioEetClient.IsEetUsed(Document.Date))
            {
                return false;
            }

            //Cannot be sent to EET
            if (!Document.EetStatus.In(SaleVoucherRepository.EetStatusesSentToEet))
            {
                // A receipt outside the sent-to-EET statuses may still be sent only when it is
                // DoNotSend and either not yet synced (PhSyncStatus 0) or the sync type is MPohoda.
                if (Document.EetStatus != DocumentEetStatusEnum.DoNotSend || Document.PhSyncStatus != 0 && CompanyCacheProvider.Settings.SyncType != SyncTypeEnum.MPohoda)
                {
                    // Because && binds tighter than ||, a DoNotSend voucher with PhSyncStatus 1
                    // under a non-MPohoda sync type ends up here and is blocked.
                    return false;
                }
            }

            //Some payments doesn't allow EET sending
            if (!Document.Payments.All(i => i.PaymentTerminalStatus.In(SaleVoucherRepository.EetPaymentTerminalStatuses)))
            {
                // All returns true on an empty sequence, so a voucher with no payments passes this
                // check.
                return false;
            }

            return true;

        }

        /// <summary>
        /// This is async void so the command can call it. Failures in the sending steps are caught
        /// below rather than passed back to a caller.
        /// </summary>
        private async void ExecuteSendDocument()
        {
            //Confirm send document
            if (Document.EetStatus == DocumentEetStatusEnum.DoNotSend)
            {
                bool confirmResult = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.EetSendDialog, Strings.DoYouWantToSendDocumentToEet, Strings.Yes, Strings.No);
                if (!confirmResult)
                {
                    // Declining returns before any busy or tab events are published, so the view
                    // state is left untouched.
                    return;
                }
            }
            
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>
                (new ViewModelBusyState{ IsBusy = true });
            // Hides the EET tab while sending runs. The finally block shows it again unless
            // displayEetTab was cleared.
            EventSystem.Publish<EetTabPageVisibilityChangedEvent, bool>(false);

            //Send document
            bool displayEetTab = true;
            // Holds the caught error so it can be shown after the finally block has cleared the
            // busy state.
            Exception exception = null;
            bool mPhServerError = false;

            // Compared in the finally block to decide whether the EET-status-changed event must be
            // published.
            DocumentEetStatusEnum originalEetStatus = Document.EetStatus;

            try
            {
                // A failure here is logged and rethrown, and then handled by the catch blocks
                // below like any other send error.
                await InitializeEetClient();

                bool sendDocumentToMph = false;
                SaleVoucherMphSyncManager documentMphExportManager = null;
                if (CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda)
                {
                    //Check connection server
                    var numericalSerie = ContainerProvider.Resolve<NumericalSeriesMphRepository>()
                        .GetActiveNumericalSerie(Document.Date.DateTime, Document.DocumentType);

                    // An online numerical series alone turns on the server update, even if the
                    // merge below returns nothing.
                    bool isNumericalSerieOnline = numericalSerie != null && numericalSerie.IsOnline;
                    if (isNumericalSerieOnline)
                    {
                        sendDocumentToMph = true;
                    }

                    //Load latest document version from server and check for changes
                    documentMphExportManager = new SaleVoucherMphSyncManager();
                    documentMphExportManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                    var mergedDocument =
                        await documentMphExportManager.CheckAndMergeDocumentWithServerVersion(Document);
                    
                    // The helper shows any server error itself. A true result stops the send
                    // before anything is changed locally.
                    mPhServerError = await documentMphExportManager.GetAndShowMphServerErrorFromMergedDocument(mergedDocument, isNumericalSerieOnline);

                    if (mergedDocument != null && !mPhServerError)
                    {
                        // From here on the merged server version replaces the local document for
                        // every later step.
                        Document = mergedDocument;
                        sendDocumentToMph = true;
                    }
                }

                if (mPhServerError)
                {
                    // Returning inside try still runs the finally block, so busy state and events
                    // are restored.
                    return;
                }

                if (sendDocumentToMph)
                {
                    //Set EET status WAITING to let MPohoda server think that document should be sent to EET
                    Document.EetStatus = DocumentEetStatusEnum.Waiting;
                    // The server's response replaces Document, so the EET computation below uses
                    // the updated copy.
                    Document = await documentMphExportManager.ActualizeDocumentEetInformationOnServer(Document);
                }

                //EET sending
                var eetComputationResult = EetClient.ComputeEetProperties(Document, PaymentMethods);
                // If the computation fails, registration is skipped, but the document is still
                // updated on the server and saved.
                if (eetComputationResult.IsOk)
                {
                    bool isDocumentCertificateMatchedWithCurrentCertificate = EetClient.IsDocumentCertificateMatchedWithCurrentCertificate(Document);
                    if (isDocumentCertificateMatchedWithCurrentCertificate)
                    {
                        await EetClient.RegisterEet(eetComputationResult);
                    }
                    else {
                        // The certificate changed since the document was created. Declining skips
                        // registration only; the later steps still run.
                        var showConfirmSendingDialog = await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.EetConfirmSending, string.Format(Strings.EetConfirmCertificateChanged, Document.DocumentNumber),
                            Strings.Yes, Strings.No);

                        if (showConfirmSendingDialog)
                        {
                            await EetClient.RegisterEet(eetComputationResult);
                        }
                    }
                }

                if (sendDocumentToMph)
                {
                    //Reset status to let back action synchronization works
                    Document = await documentMphExportManager.ActualizeDocumentEetInformationOnServer(Document);

                    EventSystem.Publish<DocumentPhSyncStatusChangedEvent>();
                }

                // This is reached only when no exception was thrown, so a failed send leaves the
                // stored document unchanged.
                DocumentRepository.UpdateDocument(Document);
            }
            catch (UnauthenticatedException e)
            {
                await e.ShowException();
                // An unauthenticated user is sent to the login page instead of getting an EET
                // notification.
                await App.OpenLoginPage();
            }
            catch (NotEnoughRightsException e)
            {
                // Keeps the EET tab hidden after a rights error.
                displayEetTab = false;
                await e.ShowException();
            }
            catch (AppException e) when (e.ExceptionType == "EetCertificateAccessDenied")
            {
                // The client gets the document to handle a certificate access denial, and the
                // error is then shown as a notification.
                RalsaLioEetClient.HandleEetCertificateAccessDenied(Document);
                exception = e;
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                EventSystem.Publish<DocumentChangedEvent>();

                if (originalEetStatus != Document.EetStatus)
                {
                    EventSystem.Publish<SaleVoucherEetStatusesChangedEvent, List<Document>>(new List<Document> { Document });
                }

                // Re-evaluates the command, because the EET status may have changed and the send
                // may no longer be allowed.
                SendDocumentCommand.RaiseCanExecuteChanged();

                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = false });
                EventSystem.Publish<EetTabPageVisibilityChangedEvent, bool>(displayEetTab);
            }

            if (exception != null)
            {
                // GetEetMessage turns the caught exception into the text that is shown.
                DependencyService.Get<IDialogService>().ShowNotification(RalsaLioEetClient.GetEetMessage(exception));
            }
        }

        public void SetPaymentMethods(List<PaymentMethod> paymentMethods)
        {
            PaymentMethods = paymentMethods;
        }

        #endregion

        #region Overriden members

        /// <summary>
        /// The send item comes first and the base items are appended after it.
        /// </summary>
        public override IList<ToolbarItem> GetSupportedToolbarItems()
        {
            List<ToolbarItem> supportedToolbarItems = new List<ToolbarItem>
            {
                GetSendDocumentToolbarItem(),
            };

            supportedToolbarItems.AddRange(base.GetSupportedToolbarItems());
            return supportedToolbarItems;
        }

        #endregion

        #region Published methods

        public void RaiseSendDocumentCommandCanExecuteChanged()
        {
            SendDocumentCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Private members

        private ToolbarItem GetSendDocumentToolbarItem()
        {
            return new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = Strings.SendToEet,
                Priority = 1,
                Command = SendDocumentCommand
            };
        }

        private async Task InitializeEetClient()
        {
            try
            {
                EetClient = await RalsaLioEetClient.Create();
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
                throw;
            }
        }

        #endregion
    }
}
