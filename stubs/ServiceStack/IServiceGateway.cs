// Stand-in for ServiceStack's IServiceGateway: sends a request DTO to its route.
using System.Threading;
using System.Threading.Tasks;

namespace ServiceStack
{
    public interface IServiceGateway
    {
        Task<TResponse> SendAsync<TResponse>(object requestDto, CancellationToken token = default);
    }
}
