using ralsaLio.Utils;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    public partial class InitPage : ContentPage, IClearInstance
    {
    }
}
