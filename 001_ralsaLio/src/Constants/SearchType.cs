/*
 * Fields a search can match: all, EAN, PLU, code, name or price.
 */
namespace ralsaLio.Constants
{
    public enum SearchType
    {
        All,
        Ean,
        Plu,
        Code,
        Name,
        Price,
    }
}
