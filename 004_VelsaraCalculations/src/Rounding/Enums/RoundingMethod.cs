namespace Velsara.Calculations.Rounding.Enums
{
    /// <summary>
    /// Ceiling and Floor are taken by magnitude, so for negative numbers they mean away from zero and
    /// toward zero.
    /// </summary>
    public enum RoundingMethod
    {
        /// <summary>
        /// Mathematical rounding
        /// </summary>
        Regular = 0,

        /// <summary>
        /// Up rounding
        /// </summary>
        Ceiling = 1,

        /// <summary>
        /// Down rounding
        /// </summary>
        Floor = 2,

        /// <summary>
        /// No rounding
        /// </summary>
        None = 3
    }
}
