// Stand-in for Unity.RegistrationByConvention's WithName: the registration name of a class.
using System;

namespace Unity.RegistrationByConvention
{
    public static class WithName
    {
        /// <summary>
        /// The default (unnamed) registration.
        /// </summary>
        public static string Default(Type type)
        {
            return null;
        }
    }
}
