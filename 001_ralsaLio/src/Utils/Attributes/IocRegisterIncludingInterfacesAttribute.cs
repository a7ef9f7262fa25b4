/*
 * Abstract base whose AsSingleton tells registration code whether a marked class is a singleton.
 */
using System;

namespace ralsaLio.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class IocRegisterIncludingInterfacesAttribute : Attribute
    {
        public virtual bool AsSingleton { get; set; }
    }
}
