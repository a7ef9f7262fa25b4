// Stand-in for Prism's IModuleManager: the app registers it but has no modules to load.
namespace Prism.Modularity
{
    public interface IModuleManager
    {
    }
}
