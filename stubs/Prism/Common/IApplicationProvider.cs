// Stand-in for Prism.Forms' IApplicationProvider: access to the application's main page.
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IApplicationProvider
    {
        Page MainPage { get; set; }
    }
}
