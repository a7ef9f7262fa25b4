namespace Velsara.Common.Constants.Enums
{
    /// <summary>
    /// The country version the application runs in.
    /// </summary>
    public enum AlredorApplicationLocaleEnum
    {
        Undefined = 0,

        Czech = 1,

        Slovak = 2,

        English = 3,
    }
}
