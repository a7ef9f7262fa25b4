// Stand-in for Unity.RegistrationByConvention's WithMappings: the types a class is registered
// under.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.RegistrationByConvention
{
    public static class WithMappings
    {
        /// <summary>
        /// Every interface the type implements. An open generic class maps only from the open
        /// generic interfaces that take its own type parameters, in its order.
        /// </summary>
        public static IEnumerable<Type> FromAllInterfaces(Type implementationType)
        {
            var typeInfo = implementationType.GetTypeInfo();
            if (!typeInfo.IsGenericTypeDefinition)
            {
                return typeInfo.ImplementedInterfaces;
            }

            return typeInfo.ImplementedInterfaces
                .Where(i => i.GetTypeInfo().IsGenericType && i.GenericTypeArguments.SequenceEqual(typeInfo.GenericTypeParameters))
                .Select(i => i.GetGenericTypeDefinition());
        }
    }
}
