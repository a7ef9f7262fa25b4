/*
 * Scans an assembly and registers its types according to their attributes. Marked types go into
 * Unity, mapped from all their interfaces. Navigation-marked types go into Prism navigation under
 * their class name, and one fixed dialog is added. Only non-abstract types with a public instance
 * constructor are considered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity;
using Unity.Lifetime;
using Unity.RegistrationByConvention;
using ralsaLio.PrismDialogs;
using ralsaLio.Providers;
using Prism.Ioc;
using Velsara.Common.Extensions;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Utils
{
    public static class ContainerExtensions
    {
        public static void RegisterTypesToDependencyContainer(this Assembly assembly)
        {
            var availableTypes = GetAssemblyTypes(assembly);

            foreach (var availableType in availableTypes)
            {
                var iocRegisterIncludingInterfacesAttribute = availableType.GetCustomAttribute<IocRegisterIncludingInterfacesAttribute>();
                if (iocRegisterIncludingInterfacesAttribute == null)
                {
                    continue;
                }

                // Registrations are transient unless the attribute asks for a singleton.
                Func<Type, ITypeLifetimeManager> getLifetimeManager = WithLifetime.Transient;
                
                var register = availableType.GetCustomAttributes<IocSyncTypeDependencyAttributeBase>().ToList();
                // Types carrying sync-dependency attributes are registered into the container of
                // each such attribute instead of the main one, and the loop then moves on to the
                // next type.
                if (register.Any())
                {
                    if (iocRegisterIncludingInterfacesAttribute.AsSingleton)
                    {
                        // Here a singleton uses Unity's ContainerControlled lifetime, giving one
                        // instance per target container.
                        getLifetimeManager = WithLifetime.ContainerControlled;
                    }

                    foreach (var item in register)
                    {
                        item.Container.RegisterType(availableType, getLifetimeManager);
                    }

                    continue;
                }

                if (iocRegisterIncludingInterfacesAttribute.AsSingleton)
                {
                    // In the main container a singleton uses the custom SingletonLifetimeManager
                    // instead.
                    getLifetimeManager = WithLifetime.Custom<SingletonLifetimeManager>;
                }

                ContainerProvider.Container.RegisterType(availableType, getLifetimeManager);
            }
        }

        public static void RegisterNavigations(this IContainerRegistry containerRegistry, Assembly assembly)
        {
            var availableTypes = GetAssemblyTypes(assembly);

            foreach (var availableType in availableTypes)
            {
                if (availableType.GetCustomAttribute<IocRegisterNavigationAttribute>() == null)
                {
                    continue;
                }

                // Pages are registered for navigation under their plain class name; for example, a
                // type named MainPage is registered under "MainPage".
                containerRegistry.RegisterForNavigation(availableType, availableType.Name);
            }
        }

        public static void RegisterDialogs(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterDialog<RestoreDialog>();
        }

        /// <summary>
        /// Static constructors are excluded, so a type whose constructors are all static or
        /// non-public is skipped.
        /// </summary>
        private static IEnumerable<Type> GetAssemblyTypes(Assembly assembly)
        {
            return assembly
                .GetTypes()
                .Select(t => t.GetTypeInfo())
                .Where(t => !t.IsAbstract && t.DeclaredConstructors.Any(c => !c.IsStatic && c.IsPublic))
                .Select(t => t.AsType());
        }

        private static void RegisterType(this IUnityContainer container, Type t, Func<Type, ITypeLifetimeManager> getLifetimeManager)
        {
            var typesForRegistration = t
                .ToEnumerable();

            // Maps every interface the type implements to it under the default unnamed
            // registration, with no injection members. The final true overwrites any existing
            // mapping for those interfaces.
            container
                .RegisterTypes(typesForRegistration, WithMappings.FromAllInterfaces, WithName.Default, getLifetimeManager, null, true);
        }
    }
}
