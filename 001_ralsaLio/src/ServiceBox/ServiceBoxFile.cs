/*
 * Immutable name and Base64 content of one attached file, constructible only inside this assembly.
 */
namespace ralsaLio.ServiceBox
{
    public class ServiceBoxFile
    {
        internal string Name { get; }
        internal string Base64Content { get; }

        internal ServiceBoxFile(string name, string base64Content)
        {
            Name = name;
            Base64Content = base64Content;
        }
    }
}
