// Stand-in for ServiceStack's verb markers: the HTTP method a request DTO is sent with.
namespace ServiceStack
{
    public interface IGet
    {
    }

    public interface IPost
    {
    }

    public interface IPut
    {
    }

    public interface IDelete
    {
    }
}
