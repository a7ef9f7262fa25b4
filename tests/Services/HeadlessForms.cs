using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ralsaLio.Tests.Services
{
    /// <summary>
    /// Lets Xamarin.Forms run without a platform: UI-thread work runs on the calling thread.
    /// </summary>
    public static class HeadlessForms
    {
        /// <summary>
        /// Static, so all test classes in the process share a single registration.
        /// </summary>
        private static bool initialized;

        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }

            // Replaces the Device platform services that Xamarin.Forms reads for threading, the
            // platform name, sizes and colours.
            Device.PlatformServices = new PlatformServices();
            // Xamarin.Forms asks this provider for system resources when it builds resource
            // dictionaries.
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            initialized = true;
        }

        private class PlatformServices : IPlatformServices
        {
            /// <summary>
            /// Reports that no thread switch is ever needed, so callers run work directly.
            /// </summary>
            public bool IsInvokeRequired => false;

            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

            /// <summary>
            /// Device.RuntimePlatform checks in app code take their Android branches.
            /// </summary>
            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// The action runs before this call returns, so tests see its effects right away.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// Timers, hashing, streams, storage, URIs and quitting are not available headlessly,
            /// and using them fails loudly.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            /// <summary>
            /// Every named font size resolves to 14 here.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();

            /// <summary>
            /// Native measurement is not available, so every view measures as an empty size
            /// request.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Returns an empty dictionary, so no system styles exist.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
