/*
 * Builds the options menu for a document grid row and runs the chosen operation: detail
 * navigation, deletion, print preview, printing, PDF export, sharing or XML export. Subclasses
 * name their detail page and compose their menu in GetSupportedActions, usually by concatenating
 * the protected action groups, each of which filters itself by user rights and settings. Each
 * button carries a delegate that builds an unstarted task for its operation. Each operation marks
 * the view model busy, resolves its service from the container, reports failures through logging
 * and a notification, and then clears busy. Initialize must supply the navigation service before
 * detail or print-family actions run, since they pass it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using ralsaLio.Constants;
using ralsaLio.Controls;
using ralsaLio.Eet;
using ralsaLio.Events;
using ralsaLio.Events.Payloads;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.Documents;
using ralsaLio.Services.DocumentAction.Delete;
using ralsaLio.Services.DocumentAction.Print;
using ralsaLio.Services.Eet;
using ralsaLio.Services.FileNameProviders.XmlFileNameProviders;
using ralsaLio.Services.XmlExport;
using ralsaLio.Utils;
using ralsaLio.Api.Services;
using ralsaLio.Utils.Attributes;
using ralsaLio.Api;

namespace ralsaLio.Services.ActionSheets
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentActionSheetProviderBase
        <TDocument, TDocumentItem, TDocumentGridRow> : IDocumentActionSheetProvider<TDocumentGridRow>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentGridRow : DocumentGridRowBase
    {
        /// <summary>
        /// Lazily filled caches behind the Settings, DocumentRepository and DocumentService
        /// properties; each is resolved on first access and reused for the provider's lifetime.
        /// </summary>
        private Settings settings;
        private IDocumentRepository<TDocument, TDocumentItem> documentRepository;
        private IDocumentService<TDocument, TDocumentItem> documentService;

        /// <summary>
        /// Route used by the Detail action and by subclasses that navigate to the same page.
        /// </summary>
        protected abstract string DetailPageNavigationName { get; }

        /// <summary>
        /// Returns the full, ordered button list for one row; ShowActionSheet materializes it
        /// completely before building the dialog.
        /// </summary>
        protected abstract IEnumerable<ActionSheetButtonFactory> GetSupportedActions(
            TDocumentGridRow document);

        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// Captures CompanyCacheProvider.Settings on first read, so this instance keeps that object
        /// even if the provider later exposes a different one.
        /// </summary>
        protected Settings Settings => settings ?? (settings = CompanyCacheProvider.Settings);

        /// <summary>
        /// Resolved from the container once and reused; subclasses may cast it to a concrete
        /// repository type.
        /// </summary>
        protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository =>
            documentRepository ?? (documentRepository =
                ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

        /// <summary>
        /// Same lazy container resolution as DocumentRepository, kept for subclasses.
        /// </summary>
        protected IDocumentService<TDocument, TDocumentItem> DocumentService =>
            documentService ?? (documentService = ContainerProvider
                .Resolve<IDocumentService<TDocument, TDocumentItem>>());

        /// <summary>
        /// Must run before any detail or print-family action is chosen; those pass
        /// NavigationService on, and it is null until set here.
        /// </summary>
        public void Initialize(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Busy is raised while the menu is built and held until the dialog call completes, then
        /// cleared.
        /// </summary>
        public async Task ShowActionSheet(TDocumentGridRow document)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            var buttonFactories = new List<ActionSheetButtonFactory>();

            buttonFactories.AddRange(GetSupportedActions(document));

            var buttons = new CancelableActionSheetButtons();

            // The factory order from GetSupportedActions becomes the on-screen button order.
            buttons.AddRange(buttonFactories.Select(a => a.ToActionSheetButton()));

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(
                Strings.Options, buttons.ToArray());

            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = false});
        }

        /// <summary>
        /// Detail is always offered; Delete is added only when secured deletion is enabled, the
        /// sync type is not MPohoda and the user is not read-only.
        /// </summary>
        protected IEnumerable<ActionSheetButtonFactory> GetDetailAndDeleteAction(
            TDocumentGridRow document)
        {
            yield return GetDetailAction(document);

            // The conditions are checked in order, so the read-only service is resolved only when
            // the first two pass. For example, with SyncType MPohoda no Delete button appears for
            // any user.
            if (Settings.DeleteRecordsSecured && Settings.SyncType != SyncTypeEnum.MPohoda &&
                !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                yield return GetDeleteAction(document);
            }
        }

        private ActionSheetButtonFactory GetDeleteAction(TDocumentGridRow document)
        {
            // The delegate builds a new unstarted Task each time it is called, so the deletion
            // runs only once whoever invokes the button starts that task.
            return new ActionSheetButtonFactory(
                Strings.Delete,
                () => new Task(async () => await DeleteDocument(document)),
                true);
        }

        private ActionSheetButtonFactory GetDetailAction(TDocumentGridRow document)
        {
            return new ActionSheetButtonFactory(
                Strings.Detail,
                () => new Task(async () => await ShowDetail(document.Id)));
        }

        /// <summary>
        /// Deletion failures are logged and their message shown; busy is cleared in finally
        /// whatever the outcome.
        /// </summary>
        private async Task DeleteDocument(TDocumentGridRow document)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            try
            {
                // The deletion service is resolved per call and given only the row id.
                await ContainerProvider.Resolve<IDocumentDeletionService<TDocument, TDocumentItem>>()
                    .DeleteDocumentWithShowDialog(document.Id);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);

                DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }

        /// <summary>
        /// The detail page receives the row id under the key documentId and must read it by that
        /// exact name.
        /// </summary>
        private async Task ShowDetail(Guid documentId)
        {
            var parameters = new NavigationParameters {{"documentId", documentId}};

            await NavigationService.NavigateToAsync(DetailPageNavigationName, parameters);
        }

        /// <summary>
        /// Read-only users get no print-family buttons. Others get preview, print, PDF export and,
        /// on Android only, share, in that order.
        /// </summary>
        protected IEnumerable<ActionSheetButtonFactory> GetPrintActions(TDocumentGridRow document)
        {
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
                yield break;

            yield return GetPrintPreviewAction(document);
            yield return GetPrintAction(document);
            yield return GetExportAction(document);

            if (Device.RuntimePlatform == Device.Android)
            {
                yield return GetShareAction(document);
            }
        }

        private ActionSheetButtonFactory GetShareAction(TDocumentGridRow document)
        {
            return new ActionSheetButtonFactory(
                Strings.Share,
                () => new Task(async () => await Share(document.Id)),
                true);
        }

        private ActionSheetButtonFactory GetExportAction(TDocumentGridRow document)
        {
            return new ActionSheetButtonFactory(
                Strings.Pdf,
                () => new Task(async () => await ExportToPdf(document.Id)),
                true);
        }

        private ActionSheetButtonFactory GetPrintAction(TDocumentGridRow document)
        {
            return new ActionSheetButtonFactory(
                Strings.Print,
                () => new Task(async () => await Print(document.Id)),
                true);
        }

        private ActionSheetButtonFactory GetPrintPreviewAction(TDocumentGridRow document)
        {
            return new ActionSheetButtonFactory(
                Strings.PrintPreview,
                () => new Task(async () => await DocumentPrintPreview(document.Id)),
                true);
        }

        /// <summary>
        /// Like the other export actions, a preview failure is logged and shown to the user, and
        /// busy is cleared afterwards.
        /// </summary>
        private async Task DocumentPrintPreview(Guid documentId)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            try
            {
                // A fresh print service is resolved per call and handed the navigation service
                // before it is asked to run the export.
                var documentPrintService = ContainerProvider
                    .Resolve<IDocumentPrintService<TDocument, TDocumentItem>>();

                documentPrintService.Initialize(NavigationService);

                // The four print-family actions share this flow and differ only in the
                // ExportTypeEnum value passed here, plus a busy message for printing.
                await documentPrintService.ShowReportSelectionAndExecuteExportAction(
                    documentId, ExportTypeEnum.Preview);
            }
            catch (Exception ex)
            {
                HandlePrintError(ex);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }

        private async Task ExportToPdf(Guid documentId)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            try
            {
                var documentPrintService = ContainerProvider
                    .Resolve<IDocumentPrintService<TDocument, TDocumentItem>>();

                documentPrintService.Initialize(NavigationService);

                await documentPrintService.ShowReportSelectionAndExecuteExportAction(
                    documentId, ExportTypeEnum.PdfExport);
            }
            catch (Exception ex)
            {
                HandlePrintError(ex);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }

        private async Task Share(Guid documentId)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            try
            {
                var documentPrintService = ContainerProvider
                    .Resolve<IDocumentPrintService<TDocument, TDocumentItem>>();

                documentPrintService.Initialize(NavigationService);

                await documentPrintService.ShowReportSelectionAndExecuteExportAction(
                    documentId, ExportTypeEnum.Share);
            }
            catch (Exception ex)
            {
                HandlePrintError(ex);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }

        private async Task Print(Guid documentId)
        {
            // Only printing shows a busy message, DocumentPrinting, alongside the busy flag.
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true, BusyMessage = Strings.DocumentPrinting});

            try
            {
                var documentPrintService = ContainerProvider
                    .Resolve<IDocumentPrintService<TDocument, TDocumentItem>>();

                documentPrintService.Initialize(NavigationService);

                await documentPrintService.ShowReportSelectionAndExecuteExportAction(
                    documentId, ExportTypeEnum.Print);
            }
            catch (Exception ex)
            {
                HandlePrintError(ex);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }

        /// <summary>
        /// Shared failure path for the print-family actions: log the exception, then show its raw
        /// message to the user.
        /// </summary>
        private static void HandlePrintError(Exception e)
        {
            ExceptionService.LogException(e);

            DependencyService.Get<IDialogService>().ShowNotification(e.Message);
        }

        /// <summary>
        /// Yields the XML export button only for users who are not read-only and when
        /// ExportXmlSecured is set; otherwise yields nothing.
        /// </summary>
        protected IEnumerable<ActionSheetButtonFactory> GetXmlAction(TDocumentGridRow document)
        {
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
                yield break;

            if (!Settings.ExportXmlSecured)
            {
                yield break;
            }

            yield return new ActionSheetButtonFactory(
                Strings.SaveToXml,
                () => new Task(async () => await ExportToXml(document.Id)),
                true);
        }

        private async Task ExportToXml(Guid documentId)
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                new ViewModelBusyState {IsBusy = true});

            try
            {
                // The target file name is obtained before the document is loaded, so a failure
                // here skips loading entirely.
                var xmlFileName = ContainerProvider
                    .Resolve<IDocumentXmlFileNameProvider<TDocument, TDocumentItem>>()
                    .GetDocumentExportXmlFileName();

                var document = DocumentRepository.Get(documentId);

                // The export service takes a list, so the single document is wrapped in a
                // one-element list.
                await ContainerProvider.Resolve<IDocumentXmlExportService<TDocument, TDocumentItem>>()
                    .ExportDocumentToXml(new List<TDocument> {document}, xmlFileName);
            }
            catch (InaccessiblePathException e)
            {
                // An inaccessible path is an expected outcome: its own message is shown and
                // nothing is logged.
                DependencyService.Get<IDialogService>().ShowNotification(e.Message);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);

                // Any other failure is logged, but the user sees only the generic not-saved
                // message, not the exception text.
                DependencyService.Get<IDialogService>().ShowNotification(Strings.XmlFileNotSaved);
            }
            finally
            {
                // Clearing busy in finally lowers it after success and after either handled
                // failure.
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(
                    new ViewModelBusyState {IsBusy = false});
            }
        }
    }
}
