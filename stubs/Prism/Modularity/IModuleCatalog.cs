// Stand-in for Prism's IModuleCatalog: the app registers it but adds no modules.
namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
    }
}
