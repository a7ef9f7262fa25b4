/*
 * Marks a class for registration under its interfaces with AsSingleton always false. The setter
 * throws, so a named argument cannot change the lifetime.
 */
using System;

namespace ralsaLio.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IocRegisterIncludingInterfacesAsMultiInstanceAttribute : IocRegisterIncludingInterfacesAttribute
    {
        private readonly bool asSingleton;
        public override bool AsSingleton
        {
            get => asSingleton;
            // Throws on any assignment, including a named argument in an attribute usage, which
            // keeps the lifetime fixed.
            set => throw new NotSupportedException("Value is not allowed to be set.");
        }
        public IocRegisterIncludingInterfacesAsMultiInstanceAttribute()
        {
            asSingleton = false;
        }
    }
}
