// Stand-in for Prism.Unity.Forms' UnityContainerExtension: Prism's container interfaces over a
// Unity container (Unity is the served package that does the work).
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; }

        /// <summary>
        /// The extension registers itself, so types built by the container can ask for it.
        /// </summary>
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
            Instance.RegisterInstance<IContainerProvider>(this);
            Instance.RegisterInstance<IContainerExtension>(this);
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            Instance.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
        }

        public void RegisterScoped<TFrom, TTo>() where TTo : TFrom
        {
            Instance.RegisterType<TFrom, TTo>(new HierarchicalLifetimeManager());
        }

        public void Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
        }

        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            ResolverOverride[] overrides = parameters
                .Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance))
                .ToArray();

            return Instance.Resolve(type, overrides);
        }
    }
}
