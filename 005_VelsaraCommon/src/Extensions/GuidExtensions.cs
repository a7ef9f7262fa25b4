/*
 * Extension that tells whether a Guid value equals Guid.Empty.
 */
using System;

namespace Velsara.Common.Extensions
{
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid guid)
        {
            return guid == Guid.Empty;
        }
    }
}
