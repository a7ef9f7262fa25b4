// Stand-in for Prism.Forms' DialogService: a dialog is shown as a modal page holding the dialog
// view, whose view model closes it through RequestClose.
using System;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider container;
        private readonly IApplicationProvider applicationProvider;

        public DialogService(IContainerProvider container, IApplicationProvider applicationProvider)
        {
            this.container = container;
            this.applicationProvider = applicationProvider;
        }

        /// <summary>
        /// The view's view model is wired if the view left that unset. A close request that
        /// CanCloseDialog refuses leaves the dialog open.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (View)container.Resolve(DialogRegistry.GetViewType(name));
            if (ViewModelLocator.GetAutowireViewModel(view) == null)
            {
                ViewModelLocator.SetAutowireViewModel(view, true);
            }

            var dialogAware = (IDialogAware)view.BindingContext;
            var dialogPage = new ContentPage { Content = view };
            INavigation navigation = applicationProvider.MainPage.Navigation;

            Action<IDialogParameters> requestClose = null;
            requestClose = async resultParameters =>
            {
                if (!dialogAware.CanCloseDialog())
                {
                    return;
                }

                dialogAware.RequestClose -= requestClose;
                await navigation.PopModalAsync(false);
                dialogAware.OnDialogClosed();
                callback?.Invoke(new DialogResult(resultParameters ?? new DialogParameters()));
            };
            dialogAware.RequestClose += requestClose;

            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            navigation.PushModalAsync(dialogPage, false);
        }
    }
}
