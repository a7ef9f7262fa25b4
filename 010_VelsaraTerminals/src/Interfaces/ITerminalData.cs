/*
 * Contract for a terminal record's decimal total amount and document number, both settable.
 */
namespace Velsara.Terminals.Interfaces
{
    public interface ITerminalData
    {
        decimal TotalAmount { get; set; }
        string DocumentNumber { get; set; }
    }
}
