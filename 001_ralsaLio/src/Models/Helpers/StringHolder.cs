/*
 * Wraps a single string in a property named String.
 */
namespace ralsaLio.Models.Helpers
{
    public class StringHolder
    {
        public string String { get; set; }
    }
}
