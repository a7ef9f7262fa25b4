namespace Velsara.Common.Interfaces
{
    /// <summary>
    /// Marks the data a print manager turns into printer bytes: printable documents and reports.
    /// </summary>
    public interface IPrintDataContainer
    {
    }
}
