/*
 * Builds detail-page toolbar items for a single document: Print is always present, and Delete is
 * added only when the sync type is not MPohoda and AgendaHistorySecured is set. SetDocument must
 * be called before either command runs, because both read Document, and Initialize supplies the
 * navigation service that the print service receives. Both commands are created fresh on every
 * property read rather than cached. Their can-execute checks are therefore evaluated against the
 * instance bound to each newly built item, and this class never raises CanExecuteChanged itself.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Extensions;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.DocumentAction.Delete;
using ralsaLio.Services.DocumentAction.Print;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;
using ralsaLio.Api.Services;
using System.Diagnostics.CodeAnalysis;

namespace ralsaLio.Services.ActionToolbars
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    [SuppressMessage("Major Code Smell", "S4275:Getters and setters should access the expected fields", Justification = "<Pending>")]
    abstract class DocumentDetailActionToolbarProviderBase<TDocument, TDocumentItem> : IDocumentDetailActionToolbarProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        #region Injects

        IDocumentRepository<TDocument, TDocumentItem> documentRepository;

        #endregion

        #region Methods

        INavigationService NavigationService { get; set; }

        /// <summary>
        /// The repository is resolved from the container on first access and cached for later
        /// calls.
        /// </summary>
        protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository => documentRepository ?? (documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

        protected TDocument Document { get; set; }

        #region Other

        /// <summary>
        /// Both conditions are required: under MPohoda sync, Delete stays hidden even when history
        /// is secured.
        /// </summary>
        bool IsDeleteItemVisible => CompanyCacheProvider.Settings.SyncType != Constants.SyncTypeEnum.MPohoda
                                    && CompanyCacheProvider.Settings.AgendaHistorySecured;

        #endregion

        #region Commands

        /// <summary>
        /// Each read creates a new command, so every call to GetDeleteDocumentToolbarItem binds its
        /// own instance.
        /// </summary>
        DelegateCommand DeleteDocumentCommand => new DelegateCommand(ExecuteDeleteDocumentCommand, CanExecuteDeleteDocumentCommand);

        async void ExecuteDeleteDocumentCommand()
        {
            // The Id comes from the document last passed to SetDocument; the deletion service is
            // resolved anew on each execution.
            await ContainerProvider.Resolve<IDocumentDeletionService<TDocument, TDocumentItem>>().DeleteDocumentWithShowDialog(Document.Id);
        }

		bool CanExecuteDeleteDocumentCommand()
		{
            // Deletion needs the DeleteRecordsSecured setting and a user who is not read-only; the
            // read-only service is resolved on every check.
            return CompanyCacheProvider.Settings.DeleteRecordsSecured
                   && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }


		DelegateCommand PrintDocumentCommand => new DelegateCommand(ExecutePrintDocument, CanExecutePrintDocumentCommand);

		async void ExecutePrintDocument()
		{
			// The print service is resolved on each execution and is given the navigation service
			// before it shows the report selection.
			var service = ContainerProvider.Resolve<IDocumentPrintService<TDocument, TDocumentItem>>();
			service.Initialize(NavigationService);

            await service.ShowReportSelectionAndExecuteExportAction(Document, Constants.ExportTypeEnum.Print);
		}

        /// <summary>
        /// Printing is only blocked for read-only users, with no company setting involved.
        /// </summary>
        bool CanExecutePrintDocumentCommand()
        {
            return !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        #endregion

        #region Toolbar

        public void Initialize(INavigationService navigationService)
		{
            NavigationService = navigationService;
		}

        public void SetDocument(TDocument document)
        {
            Document = document;
        }

        /// <summary>
        /// The method is virtual so subclasses can extend the list; Print takes priority 2 and
        /// Delete priority 3 in the secondary menu.
        /// </summary>
        public virtual IList<ToolbarItem> GetSupportedToolbarItems()
		{
            var toolbarItems = new List<ToolbarItem> { GetPrintDocumentToolbarItem() };

            if (IsDeleteItemVisible)
            {
                toolbarItems.Add(GetDeleteDocumentToolbarItem());
            }

            return toolbarItems;
        }

        ToolbarItem GetPrintDocumentToolbarItem()
        {
            return new ToolbarItem
            {
                Text = Strings.Print,
                Order = ToolbarItemOrder.Secondary,
                Priority = 2,
                Command = PrintDocumentCommand,
            };
        }

        ToolbarItem GetDeleteDocumentToolbarItem()
        {
            return new ToolbarItem
            {
                Text = Strings.Delete,
                Order = ToolbarItemOrder.Secondary,
                Priority = 3,
                Command = DeleteDocumentCommand
            };
        }

        #endregion

        #endregion
    }
}
