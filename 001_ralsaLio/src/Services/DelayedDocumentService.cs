using System;
using ralsaLio.Database;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.QueryParams;
using ralsaLio.Repositories.CompanyDatabase;
using Xamarin.Forms;
using ralsaLio.Resources;

namespace ralsaLio.Services
{
    public class DelayedDocumentService : GridServiceBase<DelayedDocumentGridRow, ICompanyDatabase, QueryParamsBase>
    {
        private DelayedDocumentRepository Repository { get; }

        public DelayedDocumentService()
        {
            Repository = Providers.ContainerProvider.Resolve<DelayedDocumentRepository>();
        }

        //V pripade, ze ve vstupnim listu jsou odkazy na smazane zbozi na skladu, zobrazi dialog s vystrahou.
        //Pokud si uzivatel preje pokracovat ve smazani odlozeneho dokumentu, smazou se z tohoto listu odkazy na smazane zbozi a
        //metoda vrati TRUE. Pokud uzivatel smazani zrusi, metoda vrati FALSE.
        public async System.Threading.Tasks.Task<bool> ResolveItemsRefferingDeletedStockItem(Guid documentId)
        {
            var idsOfItemsReferringDeletedStockItem = Repository.GetIdsOfDelayedDocumentItemsReferringToDeletedStockItem(documentId).ToList();

            return await ResolveItemsRefferingDeletedStockItem(idsOfItemsReferringDeletedStockItem);
        }

        /// <summary>
        /// Returns true when there is nothing to delete or the user confirms the deletion. Only a
        /// refusal returns false, and the items are then left untouched.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ResolveItemsRefferingDeletedStockItem(List<GuidHolder> idsOfItemsReferringDeletedStockItem)
        {
            if (idsOfItemsReferringDeletedStockItem.Any())
            {
                if (await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.Warning,
                    Strings.DeleteDelayedDocumentItemsWarning,
                    Strings.Yes,
                    Strings.No))
                {
                    Repository.DeleteDelayedDocumentItems(idsOfItemsReferringDeletedStockItem);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        protected override IEnumerable<DelayedDocumentGridRow> LoadGridData(QueryParamsBase queryParams)
        {
            return Repository.GetAllGridRows();
        }

        /// <summary>
        /// Parked documents cannot be searched, so this throws.
        /// </summary>
        protected override IEnumerable<DelayedDocumentGridRow> SearchItems(SearchQueryParamsBase queryParams)
        {
            throw new NotSupportedException();
        }
    }
}
