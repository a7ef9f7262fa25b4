// Stand-in for Prism.Forms' ApplicationProvider: the main page of Application.Current.
using Xamarin.Forms;

namespace Prism.Common
{
    public class ApplicationProvider : IApplicationProvider
    {
        public Page MainPage
        {
            get => Application.Current.MainPage;
            set => Application.Current.MainPage = value;
        }
    }
}
