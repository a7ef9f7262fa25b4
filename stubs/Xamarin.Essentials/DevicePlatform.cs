// Stand-in for Xamarin.Essentials' DevicePlatform: the platform name, compared by value.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        public static DevicePlatform Android { get; } = new DevicePlatform(Xamarin.Forms.Device.Android);

        public static DevicePlatform iOS { get; } = new DevicePlatform(Xamarin.Forms.Device.iOS);

        public static DevicePlatform UWP { get; } = new DevicePlatform(Xamarin.Forms.Device.UWP);

        /// <summary>
        /// A null or empty name is stored as given here, whereas the DevicePlatform constructor in
        /// Xamarin.Essentials throws for either.
        /// </summary>
        internal DevicePlatform(string name)
        {
            this.name = name;
        }

        public bool Equals(DevicePlatform other)
        {
            return name == other.name;
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && Equals(other);
        }

        public override int GetHashCode()
        {
            return name?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return !left.Equals(right);
        }
    }
}
