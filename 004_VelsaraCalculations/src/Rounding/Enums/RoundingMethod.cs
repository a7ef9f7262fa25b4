namespace Velsara.Calculations.Rounding.Enums
{
    /// <summary>
    /// Up and Down are taken by magnitude, so for negative numbers they mean away from zero and
    /// toward zero.
    /// </summary>
    public enum RoundingMethod
    {
        /// <summary>
        /// Mathematical rounding
        /// </summary>
        Mathematical = 0,

        /// <summary>
        /// Up rounding
        /// </summary>
        Up = 1,

        /// <summary>
        /// Down rounding
        /// </summary>
        Down = 2,

        /// <summary>
        /// No rounding
        /// </summary>
        NoRounding = 3
    }
}
