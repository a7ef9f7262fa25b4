// Stand-in for Prism's IContainerProvider: resolves types from the application's container.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        /// <summary>
        /// Each given instance is used wherever the resolved graph depends on its type.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }
}
