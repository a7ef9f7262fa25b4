/*
 * Parent view model with tab detail view models, covariant in their type, plus an initialize call
 * and a settable flag recording whether it has run.
 */
using System.Collections.Generic;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public interface IParentViewModel<out TDetailViewModel>
        where TDetailViewModel : ViewModelBase
    {
        IEnumerable<TDetailViewModel> TabPageCollection { get; }

        void InitializeTabPageCollection();

        bool IsTabPageCollectionInitialized { get; set; }
    }
}
