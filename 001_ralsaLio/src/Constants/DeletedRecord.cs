/*
 * Filter choice for deleted records: include them, exclude them, or return only them.
 */
namespace ralsaLio.Constants
{
    public enum DeletedRecord
    {
        With,
        Without,
        Only,
    }
}
