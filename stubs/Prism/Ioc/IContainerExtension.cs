// Stand-in for Prism's IContainerExtension: one object that both registers and resolves.
namespace Prism.Ioc
{
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }
}
