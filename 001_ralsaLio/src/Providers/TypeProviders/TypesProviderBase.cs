/*
 * Lists the types in T's own assembly that the subclass's TypePredicate accepts. The list is built
 * on the first read of Types, and that same list is returned on every later read.
 */
using ralsaLio.Utils.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Providers.TypeProviders
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class TypesProviderBase<T> : ITypesProvider<T>
    {
        /// <summary>
        /// This stays null until the first read. The returned list is shared, so a caller that
        /// modifies it changes what later readers get.
        /// </summary>
        private List<Type> types;

        protected abstract Func<Type, bool> TypePredicate { get; }

        public List<Type> Types
        {
            get
            {
                if (types is null)
                {
                    types = GetAllAssemblyTypes().Where(type => TypePredicate(type)).ToList();
                }

                return types;
            }
        }

        protected bool IsAssignableFrom(Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }

        private Type[] GetAllAssemblyTypes()
        {
            return typeof(T).Assembly.GetTypes();
        }
    }
}
