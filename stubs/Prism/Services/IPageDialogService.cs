// Stand-in for Prism.Forms' IPageDialogService: action sheets shown through Xamarin.Forms.
using System.Threading.Tasks;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayActionSheetAsync(string title, params IActionSheetButton[] buttons);
    }
}
