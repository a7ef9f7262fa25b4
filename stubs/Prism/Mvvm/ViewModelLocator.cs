// Stand-in for Prism.Forms' ViewModelLocator: AutowireViewModel sets a view's BindingContext to
// the view model found by naming convention and built by the app's container.
using System;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Null means "not set": the navigation service then turns it on for the pages it creates.
        /// </summary>
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true)
            {
                Bind(bindable);
            }
        }

        /// <summary>
        /// "N.Views.X" gets "N.ViewModels.XViewModel" from the view's assembly; a view in another
        /// namespace gets "XViewModel" beside it. A page's view model receives a navigation
        /// service of its own that navigates from that page. Without such a type nothing is set.
        /// </summary>
        private static void Bind(BindableObject view)
        {
            Type viewType = view.GetType();
            string viewModelTypeName = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            Type viewModelType = viewType.Assembly.GetType(viewModelTypeName);
            if (viewModelType == null)
            {
                return;
            }

            var container = ((PrismApplication)Application.Current).Container;

            object viewModel;
            if (view is Page page)
            {
                var navigationService = (INavigationService)container.Resolve(typeof(INavigationService), PrismApplication.NavigationServiceName);
                if (navigationService is PageNavigationService pageNavigationService)
                {
                    pageNavigationService.Page = page;
                }

                viewModel = container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
            }
            else
            {
                viewModel = container.Resolve(viewModelType);
            }

            view.BindingContext = viewModel;
        }
    }
}
