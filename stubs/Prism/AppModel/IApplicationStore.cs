// Stand-in for Prism.Forms' IApplicationStore: the app registers it; nothing asks it for
// anything.
namespace Prism.AppModel
{
    public interface IApplicationStore
    {
    }
}
