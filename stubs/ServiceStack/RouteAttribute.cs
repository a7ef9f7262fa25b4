// Stand-in for ServiceStack's RouteAttribute: the path of a request DTO, e.g. "/salevoucher/{guid}".
using System;

namespace ServiceStack
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RouteAttribute : Attribute
    {
        public string Path { get; }

        public RouteAttribute(string path)
        {
            Path = path;
        }
    }
}
