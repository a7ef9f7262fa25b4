/*
 * Extends the filter toolbar for document lists with "save all to XML" and "delete all" actions,
 * and both act on every document matching CurrentFilter. The list holds the filter button, XML
 * export, and delete-all unless the sync type is MPohoda. Each action publishes
 * ViewModelBusyStateChangedEvent with IsBusy true on entry and false in a finally block, so busy
 * state is cleared on every exit, including early returns and errors. Both commands are cached,
 * and their can-execute checks combine IsViewModelBusy, a company setting and the read-only user
 * check. The repository and the document service are resolved lazily and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Velsara.Common.Extensions;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.Payloads;
using ralsaLio.Exceptions;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.FileNameProviders.XmlFileNameProviders;
using ralsaLio.Services.Documents;
using ralsaLio.Services.XmlExport;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
	public abstract class DocumentListActionToolbarProviderBase<TDocument, TDocumentItem, TFilter> : ActionToolbarWithFilterProviderBase<TFilter>, IDocumentListActionToolbarProvider<TFilter>
		where TDocument : DocumentBase<TDocumentItem>, new()
		where TDocumentItem : DocumentItemBase, new()
        where TFilter : DocumentFilterBase
	{
		#region Injects

		IDocumentRepository<TDocument, TDocumentItem> documentRepository;
        IDocumentService<TDocument, TDocumentItem> documentService;

        #endregion

        #region Props

        public override string FilterNavigationPageName { get; }

		protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository => documentRepository ?? (documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

		protected IDocumentService<TDocument, TDocumentItem> DocumentService => documentService ?? (documentService = ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>());

        #region CommandFlags

        DelegateCommand deleteFilteredDocumentsCommand;
        DelegateCommand exportFilteredDocumentsToXmlCommand;

        #endregion

        #endregion

        #region Methods

        #region Commands

        DelegateCommand DeleteFilteredDocumentsCommand => deleteFilteredDocumentsCommand ?? (deleteFilteredDocumentsCommand = new DelegateCommand(ExecuteDeleteFilteredDocumentsCommand, CanExecuteDeleteFilteredDocumentsCommand));

        bool CanExecuteDeleteFilteredDocumentsCommand()
        {
            // Delete-all needs the view model not to be busy, the DeleteRecordsSecured setting,
            // and a user who is not read-only.
            return !IsViewModelBusy
                   && CompanyCacheProvider.Settings.DeleteRecordsSecured
                   && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        DelegateCommand ExportFilteredDocumentsToXmlCommand => exportFilteredDocumentsToXmlCommand ?? (exportFilteredDocumentsToXmlCommand = new DelegateCommand(ExecuteExportFilteredDocumentsToXmlCommand, CanExecuteExportFilteredDocumentsToXmlCommand));

        bool CanExecuteExportFilteredDocumentsToXmlCommand()
        {
            // Export uses the same checks as delete-all, but with the ExportXmlSecured setting in
            // place of DeleteRecordsSecured.
            return !IsViewModelBusy
                   && CompanyCacheProvider.Settings.ExportXmlSecured
                   && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        #region ToolbarCommands

        public override IList<ToolbarItem> GetSupportedToolbarItems()
		{
            // The filter button is primary with priority 1, and export is secondary with priority
            // 2, ahead of delete-all at priority 3.
            var toolbarItems = new List<ToolbarItem> { GetFilterToolbarItem(ToolbarItemOrder.Primary, 1) , GetXmlExportToolbarItem() };

            if(CompanyCacheProvider.Settings.SyncType != SyncTypeEnum.MPohoda)
            {
                toolbarItems.Add(GetDeleteAllToolbarItem());
            }

            return toolbarItems;
        }

		ToolbarItem GetXmlExportToolbarItem()
		{
			return new ToolbarItem
			{
                Text = Strings.SaveAllToXml,
				Order = ToolbarItemOrder.Secondary,
				Priority = 2,
                Command = ExportFilteredDocumentsToXmlCommand,
			};
		}

        ToolbarItem GetDeleteAllToolbarItem()
        {
            return new ToolbarItem
            {
                Text = Strings.DeleteAll,
                Order = ToolbarItemOrder.Secondary,
                Priority = 3,
                Command = DeleteFilteredDocumentsCommand,
            };
        }

        #endregion

        #endregion

        #region Commands

        async void ExecuteDeleteFilteredDocumentsCommand()
        {
            EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = true });

            try
            {
                // When nothing matches the filter, no dialog is shown, and the return still runs
                // the finally block that clears busy state.
                if (!DocumentRepository.ExistsAnyFiltered(CurrentFilter))
                {
                    return;
                }

                // These statuses drive the count in the message, and their Ids later become the
                // deletion set, so the documents deleted are the ones counted.
                var documentPhSyncStatuses = await DocumentService.GetDocumentPhSyncStatusesByDocumentFilter(CurrentFilter);
                // This counts the documents whose status is NotSynchronized, Synchronized or
                // Error.
                var unsupportedPhSyncDocumentStatusesCount = documentPhSyncStatuses.Count(i => i.PhSyncStatus.In(SyncStatusEnum.NotSynchronized, SyncStatusEnum.Synchronized, SyncStatusEnum.Error));
                // The word form follows the count: 1 takes the singular, counts above 4 take the
                // third form, and 0 and 2 to 4 keep the default. For example, 7 documents give "7
                // záznamů".
                var recordPlural = "záznamy";

                if (documentPhSyncStatuses.Count == 1)
                {
                    recordPlural = "záznam";
                }
                else if (documentPhSyncStatuses.Count > 4)
                {
                    recordPlural = "záznamů";
                }

                var message = string.Empty;

                // If any documents were counted above, the intro text includes that number;
                // otherwise the general removal info is used.
                if (unsupportedPhSyncDocumentStatusesCount > 0)
                {
                    message += string.Format(Strings.RemovalOfDocumentsInfo2, unsupportedPhSyncDocumentStatusesCount) + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    message += Strings.RemovalOfDocumentsInfo + Environment.NewLine + Environment.NewLine;
                }

                // The question ends with the count and the word, for example "3 záznamy".
                message += string.Format(Strings.RemovalOfDocumentsQ, string.Format("{0} {1}", documentPhSyncStatuses.Count, recordPlural));

                // If the user declines, nothing is deleted and control falls through to the
                // finally block.
                var isConfirmed = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.RemovalOfDocuments, message, Strings.Yes, Strings.No);

                if (isConfirmed)
                {
                    // A second busy event adds a message for the deletion phase itself.
                    EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = true, BusyMessage = Strings.DeletingInProgress });

                    await DocumentService.DeleteDocumentsAsync(documentPhSyncStatuses.Select(x => x.Id).ToList());

                    // This event is published only after the deletion completes without throwing.
                    EventSystem.Publish<FilteredDocumentsDeletedEvent>();
                }
            }
            catch (Exception ex)
            {
                // A failure at any step, including the status lookup or the dialog, is logged and
                // shown as a generic error dialog, and busy state is still cleared.
                ExceptionService.LogException(ex);

                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Error, Strings.DeleteAllError, Strings.Ok);
            }
            finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = false });
            }
        }

        async void ExecuteExportFilteredDocumentsToXmlCommand()
		{
			// The export keeps the view model busy with the XML preparation message until the
			// finally block runs.
			EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = true, BusyMessage = Strings.XmlPreparation });

			try
			{
				if (!DocumentRepository.ExistsAnyFiltered(CurrentFilter))
				{
					return;
				}

				// The file name is obtained before any documents are loaded.
				var fileName = ContainerProvider.Resolve<IDocumentXmlFileNameProvider<TDocument, TDocumentItem>>().GetDocumentsExportXmlFileName();
				Dictionary<Guid, List<TDocumentItem>> documentItemsDictionary = null;

				var documents = await DocumentService.GetFilteredDocuments(CurrentFilter);

				// The item lookup and grouping run on a pool thread. The dictionary is assigned
				// inside the lambda and read only after the await.
				await Task.Run(() =>
				{
					var documentItems = DocumentRepository.GetDocumentItemsByDocumentIds(documents.Select(x => x.Id).ToList());

					// Items are grouped by MasterId, which matches a document Id. For example,
					// items with masters A, A and B become {A: 2 items, B: 1 item}, and documents
					// with no items get no key.
					documentItemsDictionary = documentItems
											  .GroupBy(i => i.MasterId)
											  .ToDictionary(i => i.Key, i => i.ToList());
				});

				await ContainerProvider.Resolve<IDocumentXmlExportService<TDocument, TDocumentItem>>().ExportDocumentToXml(documents, fileName, documentItemsDictionary);
			}
			catch (InaccessiblePathException ex)
			{
				// A path exception shows its own message and is not logged, while any other
				// exception is logged and a generic "not saved" notification is shown.
				DependencyService.Get<IDialogService>().ShowNotification(ex.Message);
			}
			catch (Exception ex)
			{
				ExceptionService.LogException(ex);

				DependencyService.Get<IDialogService>().ShowNotification(Strings.XmlFileNotSaved);
			}
			finally
            {
                EventSystem.Publish<ViewModelBusyStateChangedEvent, ViewModelBusyState>(new ViewModelBusyState { IsBusy = false });
			}
		}

        #endregion

        public override void RaiseCommandsCanExecuteChanged()
        {
            // The base call refreshes the filter command first, and the two list commands are then
            // re-evaluated as well. Busy changes reach this method through the IsViewModelBusy
            // setter.
            base.RaiseCommandsCanExecuteChanged();

            DeleteFilteredDocumentsCommand.RaiseCanExecuteChanged();
            ExportFilteredDocumentsToXmlCommand.RaiseCanExecuteChanged();
        }

        protected DocumentListActionToolbarProviderBase()
        {
        }

        #endregion

    }
}
