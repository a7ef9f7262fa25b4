/*
 * Toolbar provider for document lists, adding a busy flag the view model can set and a call that
 * makes the toolbar commands re-evaluate whether they can run.
 */
using ralsaLio.ViewModels.BaseViewModels;
using Prism.Commands;
using Prism.Navigation;
using System.Runtime.CompilerServices;
using Prism.AppModel;
using ralsaLio.Models.DocumentFilters;
using Prism.Services;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    public interface IDocumentListActionToolbarProvider<in TFilter> : IActionToolbarWithFilterProvider<TFilter>
        where TFilter : DocumentFilterBase
    {
        bool IsViewModelBusy { get; set; }

        void RaiseCommandsCanExecuteChanged();
    }
}
