// Stand-in for Prism's ModuleManager (see IModuleManager).
namespace Prism.Modularity
{
    public class ModuleManager : IModuleManager
    {
    }
}
