/*
 * Pairs an identifier of any type with its display text, both passed to the constructor.
 */
namespace ralsaLio.Models
{
    public class ComboListItem
    {
        public object Id { get; set; }
        public string Value { get; set; }

        public ComboListItem(object id, string value)
        {
            Id = id;
            Value = value;
        }
    }
}
