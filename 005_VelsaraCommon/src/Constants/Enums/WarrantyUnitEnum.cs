namespace Velsara.Common.Constants.Enums;

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming
public enum WarrantyUnitEnum
{
    /// <summary>
    /// None is the zero default, also meaning no warranty unit was set.
    /// </summary>
    None = 0,
    Hours = 1,
    Days = 2,
    Months = 3,
    Years = 4,
    Lifelong = 5,
}
