/*
 * Supplies rows for a document grid by passing the filter query parameters straight to a document
 * repository typed by the document and item types, and returning the repository's rows as the grid
 * data.
 */
using ralsaLio.Database;
using ralsaLio.Models.Documents;
using ralsaLio.Models.QueryParams;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using Unity;

namespace ralsaLio.Services.Documents
{
    public class DocumentGridServiceBase<TGridRow, TQueryParamsBase, TDocument, TDocumentItem> :
        GridServiceBase<TGridRow, ICompanyDatabase, TQueryParamsBase>
        where TGridRow : DocumentGridRowBase, new()
        where TQueryParamsBase : DocumentFilterQueryParams
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Set by the Unity container through property injection after construction; until then it
        /// is null despite the initializer, so LoadGridData only works on an instance built by the
        /// container.
        /// </summary>
        [Dependency]
        public IDocumentRepository<TDocument, TDocumentItem> Repository { get; set; } = null!;

        protected override System.Collections.Generic.IEnumerable<TGridRow> LoadGridData(TQueryParamsBase queryParams)
        {
            return Repository.GetGridRows<TGridRow>(queryParams);
        }

        protected override System.Collections.Generic.IEnumerable<TGridRow> SearchItems(SearchQueryParamsBase queryParams)
        {
            throw new System.NotImplementedException();
        }
    }
}
