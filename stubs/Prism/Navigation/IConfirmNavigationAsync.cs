// Stand-in for Prism's IConfirmNavigationAsync: may refuse to let its page be left.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface IConfirmNavigationAsync
    {
        Task<bool> CanNavigateAsync(INavigationParameters parameters);
    }
}
