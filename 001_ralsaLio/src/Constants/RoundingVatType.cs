namespace ralsaLio.Constants
{
    /// <summary>
    /// VAT rounding modes: per item with a step of tenth, half or integer, or per rate with none,
    /// tenth, half or integer; None is 0.
    /// </summary>
    public enum RoundingVatType
    {
        None,
        Math2TenthEveryItem,
        Math2HalfEveryItem,
        Math2IntEveryItem,
        NoneEveryRate,
        Math2TenthEveryRate,
        Math2HalfEveryRate,
        Math2IntEveryRate,
    }
}
