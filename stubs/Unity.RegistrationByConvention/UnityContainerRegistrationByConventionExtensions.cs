// Stand-in for Unity.RegistrationByConvention's RegisterTypes: registers each class under the
// types and name the functions give, with the lifetime manager they give.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Injection;
using Unity.Lifetime;

namespace Unity.RegistrationByConvention
{
    public static class UnityContainerRegistrationByConventionExtensions
    {
        /// <summary>
        /// Each mapped type resolves through the class's own registration, so a singleton class
        /// gives the same instance under all of its interfaces. Without overwriteExistingMappings an
        /// interface that is already registered under the name throws.
        /// </summary>
        public static IUnityContainer RegisterTypes(
            this IUnityContainer container,
            IEnumerable<Type> types,
            Func<Type, IEnumerable<Type>> getFromTypes = null,
            Func<Type, string> getName = null,
            Func<Type, ITypeLifetimeManager> getLifetimeManager = null,
            Func<Type, IEnumerable<InjectionMember>> getInjectionMembers = null,
            bool overwriteExistingMappings = false)
        {
            foreach (var type in types)
            {
                var name = getName?.Invoke(type);
                var fromTypes = getFromTypes?.Invoke(type) ?? Enumerable.Empty<Type>();

                foreach (var fromType in fromTypes.Where(t => t != type))
                {
                    if (!overwriteExistingMappings && container.IsRegistered(fromType, name))
                    {
                        throw new InvalidOperationException($"{fromType} is already registered under the name '{name}'.");
                    }

                    container.RegisterType(fromType, type, name);
                }

                var lifetimeManager = getLifetimeManager?.Invoke(type);
                var injectionMembers = getInjectionMembers?.Invoke(type)?.ToArray() ?? new InjectionMember[0];
                if (lifetimeManager != null || injectionMembers.Length > 0)
                {
                    container.RegisterType(type, name, lifetimeManager, injectionMembers);
                }
            }

            return container;
        }
    }
}
