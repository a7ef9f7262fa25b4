// Stand-in for Xamarin.Essentials' PhoneDialer: this machine cannot place calls.
namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            throw new FeatureNotSupportedException($"This device cannot call {number}.");
        }
    }
}
