/*
 * Maps a page name to the title shown for it.
 */
namespace ralsaLio.Services
{
    public interface IPageTitleService
    {
        string GetPageTitle(string pageName);
    }
}
