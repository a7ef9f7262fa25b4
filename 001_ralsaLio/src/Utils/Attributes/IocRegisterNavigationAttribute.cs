/*
 * Marker attribute for classes; it carries no data of its own.
 */
using System;

namespace ralsaLio.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IocRegisterNavigationAttribute : Attribute
    {
    }
}
