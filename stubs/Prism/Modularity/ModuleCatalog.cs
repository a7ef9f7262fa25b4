// Stand-in for Prism's ModuleCatalog (see IModuleCatalog).
namespace Prism.Modularity
{
    public class ModuleCatalog : IModuleCatalog
    {
    }
}
