// Stand-in for Unity.RegistrationByConvention's WithLifetime: a new lifetime manager per
// registered class.
using System;
using Unity.Lifetime;

namespace Unity.RegistrationByConvention
{
    public static class WithLifetime
    {
        public static ITypeLifetimeManager Transient(Type type)
        {
            return new TransientLifetimeManager();
        }

        public static ITypeLifetimeManager ContainerControlled(Type type)
        {
            return new ContainerControlledLifetimeManager();
        }

        public static ITypeLifetimeManager Custom<TLifetimeManager>(Type type)
            where TLifetimeManager : ITypeLifetimeManager, new()
        {
            return new TLifetimeManager();
        }
    }
}
