/*
 * Holds one lazily created, process-wide dependency container. Callers may swap in their own
 * factory, which replaces the current instance.
 */
using System;

namespace Velsara.Common.Util
{
    public static class AlredorDependencyContainerProvider
    {
        /// <summary>
        /// Used whenever no custom factory is set, or after a null factory is passed in.
        /// </summary>
        private static readonly Func<IAlredorDependencyContainer> DefaultContainerFactoryFunc = 
            () => new SimpleDependencyContainer();

        private static Func<IAlredorDependencyContainer> ContainerFactoryFunc;

        private static IAlredorDependencyContainer ContainerImplementation;
        
        public static IAlredorDependencyContainer Container
        {
            get
            {
                // The container is created on first access and reused afterwards. The check is not
                // synchronized.
                if (ContainerImplementation is null)
                {
                    ContainerImplementation = CreateContainer();
                }
                    
                return ContainerImplementation;
            }
        }

        private static IAlredorDependencyContainer CreateContainer()
        {
            return (ContainerFactoryFunc ?? DefaultContainerFactoryFunc).Invoke();
        }

        public static void UseCustomImplementation(
            Func<IAlredorDependencyContainer> containerFactoryFunc)
        {
            // Dropping the instance makes the next Container access build a fresh one from the new
            // factory. Registrations made in the old container do not carry over, so registration
            // must happen after this call.
            ContainerImplementation = null;
            ContainerFactoryFunc = containerFactoryFunc;
        }
    }
}
