/*
 * Supplies the total-price bounds for a document filter page. It resolves the document repository
 * for the given document and item types from the container and asks it for the smallest and
 * largest total price. Both values are nullable, so a null from the repository passes through
 * unchanged to the base filter page.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using Prism.Navigation;

namespace ralsaLio.ViewModels.DocumentFilters
{
    /// <summary>
    /// View model of document filter page.
    /// </summary>
    /// <typeparam name="TDocument">Type of document.</typeparam>
    /// <typeparam name="TDocumentItem">Type of document item.</typeparam>
    /// <typeparam name="TFilter">Type of document filter.</typeparam>
    public abstract class DocumentFilterPageViewModelBase<TDocument, TDocumentItem, TFilter> : FilterPageViewModelBase<TFilter>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
        where TFilter : DocumentFilterBase, new()
    {
        #region Construction

        /// <summary>
        /// Adds no state of its own; the navigation service goes straight to the filter page base.
        /// </summary>
        protected DocumentFilterPageViewModelBase(INavigationService navigationService) : base(navigationService) {}

        #endregion

        #region Overrides of FilterPageViewModelBase<TFilter>

        /// <inheritdoc cref="FilterPageViewModelBase{TFilter}" />
        protected override decimal? GetMinTotalPrice() =>
            ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>().GetMinTotalPrice();

        /// <inheritdoc cref="FilterPageViewModelBase{TFilter}" />
        protected override decimal? GetMaxTotalPrice() =>
            ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>().GetMaxTotalPrice();
        #endregion
    }
}
