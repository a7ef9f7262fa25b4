// Stand-in for Prism's ModuleInitializer (see IModuleInitializer).
namespace Prism.Modularity
{
    public class ModuleInitializer : IModuleInitializer
    {
    }
}
