// Stand-in for Prism.Unity.Forms' GetContainer: the Unity container behind Prism's container.
using Prism.Ioc;
using Unity;

namespace Prism.Unity
{
    public static class ContainerProviderExtensions
    {
        public static IUnityContainer GetContainer(this IContainerProvider containerProvider)
        {
            return ((UnityContainerExtension)containerProvider).Instance;
        }
    }
}
