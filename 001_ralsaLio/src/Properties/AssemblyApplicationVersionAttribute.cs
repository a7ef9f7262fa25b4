/*
 * An assembly-level attribute that stores one ApplicationVersionEnum value, which is passed to the
 * constructor and exposed read-only through Version.
 */
using ralsaLio.Constants;
using System;

namespace ralsaLio.Properties
{
    [AttributeUsage(AttributeTargets.Assembly)]
    class AssemblyApplicationVersionAttribute : Attribute
    {
        public AssemblyApplicationVersionAttribute(ApplicationVersionEnum versionEnum)
        {
            Version = versionEnum;
        }

        public ApplicationVersionEnum Version { get; }
    }
}
