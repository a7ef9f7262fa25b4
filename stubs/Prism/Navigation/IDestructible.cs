// Stand-in for Prism's IDestructible: told when its page leaves the app for good.
namespace Prism.Navigation
{
    public interface IDestructible
    {
        void Destroy();
    }
}
