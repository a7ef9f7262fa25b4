// Stand-in for Prism's IModuleInitializer: the app registers it but has no modules to start.
namespace Prism.Modularity
{
    public interface IModuleInitializer
    {
    }
}
