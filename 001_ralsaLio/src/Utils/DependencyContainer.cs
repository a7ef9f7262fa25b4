/*
 * Every call goes straight to the one shared container held by ContainerProvider.
 */
using Unity;
using ralsaLio.Providers;
using Velsara.Common.Util;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Adapts the app's Unity container to IAlredorDependencyContainer.
    /// </summary>
    public class DependencyContainer : IAlredorDependencyContainer
    {
        /// <summary>
        /// No lifetime is given, so Unity's default transient lifetime builds a new TTo on each
        /// resolve.
        /// </summary>
        public void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
        {
            ContainerProvider.Container.RegisterType<TFrom, TTo>();
        }

        /// <summary>
        /// The given object itself is registered under T, so later Resolve&lt;T&gt; calls return
        /// that same instance.
        /// </summary>
        public void RegisterSingleton<T>(T implementation)
            where T : class
        {
            ContainerProvider.Container.RegisterInstance(implementation);
        }

        public T Resolve<T>() where T : class
        {
            return ContainerProvider.Container.Resolve<T>();
        }
    }
}
