// Shared by the HTTP stand-in servers (EET, ARES, ServiceBox, mServer, accounting API): the
// listener on 127.0.0.1 that hands each request to the server's handler on a task of its own.
using System;
using System.Net;
using System.Threading.Tasks;

namespace StandIns
{
    internal sealed class LocalHttpListener : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Action<HttpListenerContext> handle;

        public LocalHttpListener(int port, Action<HttpListenerContext> handle)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            this.handle = handle;
        }

        public void Start()
        {
            listener.Start();
            _ = Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task ListenAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() =>
                {
                    // Closed, not disposed: disposing drops the connection, which a client that
                    // keeps it alive may already be sending its next request on.
                    try
                    {
                        handle(context);
                    }
                    finally
                    {
                        context.Response.Close();
                    }
                });
            }
        }
    }
}
