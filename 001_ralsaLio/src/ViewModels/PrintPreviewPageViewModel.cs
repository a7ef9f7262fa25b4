/*
 * Shows a preview text that the calling page passes under the "PrintPreview" navigation parameter.
 * The text is exposed through a notifying property for binding.
 */
using ralsaLio.ViewModels.Interfaces;
using Prism.Mvvm;
using Prism.Navigation;

namespace ralsaLio.ViewModels
{
    public class PrintPreviewPageViewModel : BindableBase, INavigatedAware, IViewModelWithNavigationService
    {
        public INavigationService NavigationService { get; }

        private string printablePreview;
        public string PrintablePreview
        {
            get { return printablePreview; }
            set
            {
                if (printablePreview != value)
                {
                    printablePreview = value;
                    RaisePropertyChanged();
                }
            }
        }

        public PrintPreviewPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Replaced on every arrival. A value of a type other than string makes the cast throw
            // InvalidCastException.
            PrintablePreview = (string)parameters["PrintPreview"];
        }
    }
}
