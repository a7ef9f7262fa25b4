// Stand-in for Xamarin.Essentials' FeatureNotSupportedException: the device lacks the feature.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
