/*
 * Declares one asynchronous attempt to open a URL in a browser.
 */
using System.Threading.Tasks;

namespace ralsaLio.Services.Browser
{
    public interface IBrowserService
    {
        Task TryOpenBrowser(string url);
    }
}
