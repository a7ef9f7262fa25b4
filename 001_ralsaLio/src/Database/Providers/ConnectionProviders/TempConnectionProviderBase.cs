/*
 * Holds a connection opened on an explicitly supplied path. Initialize closes any previous
 * connection and opens a new one while keeping Path in step, and Close or Dispose closes it and
 * clears Path. Initialize must come before GetConnection or EnsureOpenedConnection, since both
 * open on Path.
 */
using System;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers.ConnectionProviders
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class TempConnectionProviderBase<TDatabase> : ConnectionProviderBase<TDatabase>, ITempConnectionProvider<TDatabase>
        where TDatabase : IDatabase
    {
        private bool disposed;

        protected override string Path { get; set; }

        public void Initialize(string databasePath, bool storeDateTimeAsTicks)
        {
            Close();

            SetNewConnection(databasePath, storeDateTimeAsTicks);
        }

        public override void Close()
        {
            base.Close();

            Path = null;
        }

        protected override void SetNewConnection(string databasePath, bool storeDateTimeAsTicks)
        {
            // Path is set before the base opens, so a later GetConnection compares against the
            // same path and reuses this connection.
            Path = databasePath;

            base.SetNewConnection(databasePath, storeDateTimeAsTicks);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
