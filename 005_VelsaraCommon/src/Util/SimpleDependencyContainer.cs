/*
 * A minimal container that keeps two maps keyed by the requested type: ready instances and
 * concrete implementation types. Resolve checks the instance map first and then the type map.
 */
using System;
using System.Collections.Generic;
using Velsara.Common.Extensions;

namespace Velsara.Common.Util
{
    public class SimpleDependencyContainer : IAlredorDependencyContainer
    {
        private readonly Dictionary<Type, Type> typeMapping = new Dictionary<Type, Type>();

        private readonly Dictionary<Type, object> instanceMapping = new Dictionary<Type, object>();

        public void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
        {
            // Registering the same interface again replaces the earlier mapping.
            typeMapping[typeof(TFrom)] = typeof(TTo);
        }

        public void RegisterSingleton<T>(T implementation)
            where T : class
        {
            // Later registrations for the same type overwrite earlier ones. A null instance falls
            // through to the type mapping at resolve time.
            instanceMapping[typeof(T)] = implementation;
        }

        public T Resolve<T>()
            where T : class
        {
            Type type = typeof(T);

            // A registered singleton wins over any type mapping for the same type.
            object instance = instanceMapping.GetValueOrDefault(type);
            if (instance != null)
            {
                return (T)instance;
            }

            Type concreteType = typeMapping.GetValueOrDefault(type);
            if (concreteType is null)
            {
                throw new Exception($"Unknown implementation of {type.FullName}");
            }

            // Creates a new object on every call, which requires a public parameterless
            // constructor.
            return (T)Activator.CreateInstance(concreteType);
        }
    }
}
