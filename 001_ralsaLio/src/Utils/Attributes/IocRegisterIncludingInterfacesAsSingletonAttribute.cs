/*
 * Marks a class for registration under its interfaces with AsSingleton always true. The setter
 * throws, so the lifetime cannot be changed at use.
 */
using System;

namespace ralsaLio.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IocRegisterIncludingInterfacesAsSingletonAttribute : IocRegisterIncludingInterfacesAttribute
    {
        private readonly bool asSingleton;
        public override bool AsSingleton
        {
            get => asSingleton;
            set => throw new NotSupportedException("Value is not allowed to be set.");
        }
        public IocRegisterIncludingInterfacesAsSingletonAttribute()
        {
            asSingleton = true;
        }
    }
}
