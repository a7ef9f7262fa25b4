/*
 * Offers a link command taking a string and an awaitable method taking a URL.
 */
using Prism.Commands;
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Helpers
{
    public interface ILinkCommandProvider
    {
        DelegateCommand<string> LinkCommand { get; }

        Task ExecuteLinkCommandAsync(string url);
    }
}
