// Stand-in for ServiceStack's IReturn<T> and IReturnVoid: what a request DTO gets back.
namespace ServiceStack
{
    public interface IReturn<T>
    {
    }

    public interface IReturnVoid
    {
    }
}
