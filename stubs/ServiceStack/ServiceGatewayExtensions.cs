// Stand-in for ServiceStack's SendAsync for requests that return nothing.
using System.Threading;
using System.Threading.Tasks;

namespace ServiceStack
{
    public static class ServiceGatewayExtensions
    {
        /// <summary>
        /// The reply body is ignored.
        /// </summary>
        public static Task SendAsync(this IServiceGateway client, IReturnVoid requestDto, CancellationToken token = default)
        {
            return client.SendAsync<string>(requestDto, token);
        }
    }
}
