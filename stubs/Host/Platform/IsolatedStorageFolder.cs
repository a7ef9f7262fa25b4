// Stands in for the app's isolated storage on the phone (IIsolatedStorageFile): a folder inside
// the data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    /// <summary>
    /// Joins every path onto the root folder, created when the object is built, with Path.Combine,
    /// and finishes each call synchronously through System.IO.
    /// </summary>
    public class IsolatedStorageFolder : IIsolatedStorageFile
    {
        private readonly string root;

        public IsolatedStorageFolder(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(this.PathOf(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(this.PathOf(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(this.PathOf(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(this.PathOf(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(this.PathOf(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(this.PathOf(path), mode, access, share));
        }

        private string PathOf(string path)
        {
            return Path.Combine(this.root, path);
        }
    }
}
