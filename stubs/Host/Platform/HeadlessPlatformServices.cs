// Stands in for Xamarin.Forms' Android platform services (what Forms.Init puts in
// Device.PlatformServices): main thread, timers, named sizes, hashing, isolated storage, open URI, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public class HeadlessPlatformServices : IPlatformServices
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private readonly MainLoop loop;
        private readonly string storageDir;

        public HeadlessPlatformServices(MainLoop loop, string dataDir)
        {
            this.loop = loop;
            this.storageDir = Path.Combine(dataDir, ".isolated-storage");
        }

        /// <summary>
        /// Raised by QuitApplication and OpenUriAction: the screen tells the user.
        /// </summary>
        public event Action<string> Notified;

        public bool QuitRequested { get; private set; }

        public bool IsInvokeRequired => !this.loop.IsMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            this.loop.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HeadlessTicker(this.loop);
        }

        /// <summary>
        /// The loaded assemblies, after loading those the program references (so DependencyService and
        /// XAML find the app's types before they are first touched).
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            LoadReferences(typeof(HeadlessPlatformServices).Assembly, new HashSet<string>());
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null)
            {
                LoadReferences(entry, new HashSet<string>());
            }

            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return this.GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Android's sizes in scaled pixels.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await HttpClient.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorageFolder(this.storageDir);
        }

        /// <summary>
        /// A phone hands the address to a browser; here the screen shows it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            this.Notified?.Invoke("open " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            this.loop.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            this.QuitRequested = true;
            this.Notified?.Invoke("application closed");
        }

        /// <summary>
        /// No native views measure here: a rough size from the text a view shows.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? string.Empty;
            double width = Math.Min(widthConstraint, Math.Max(40, text.Length * 8));
            return new SizeRequest(new Size(width, 40));
        }

        private static void LoadReferences(Assembly assembly, HashSet<string> seen)
        {
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                if (!seen.Add(name.FullName))
                {
                    continue;
                }

                try
                {
                    LoadReferences(Assembly.Load(name), seen);
                }
                catch (Exception)
                {
                    // A reference that is not shipped (an optional one of a package) is skipped.
                }
            }
        }
    }
}
