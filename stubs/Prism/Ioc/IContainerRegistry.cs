// Stand-in for Prism's IContainerRegistry: the registrations the app makes at start.
using System;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        /// <summary>
        /// One instance per container; a child container gets its own.
        /// </summary>
        void RegisterScoped<TFrom, TTo>() where TTo : TFrom;

        void Register(Type from, Type to, string name);
    }
}
