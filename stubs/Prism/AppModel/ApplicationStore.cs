// Stand-in for Prism.Forms' ApplicationStore (see IApplicationStore).
namespace Prism.AppModel
{
    public class ApplicationStore : IApplicationStore
    {
    }
}
