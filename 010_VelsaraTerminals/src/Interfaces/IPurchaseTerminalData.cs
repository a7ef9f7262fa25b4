/*
 * Carries the input for a purchase, including switches allowing partial approval and
 * preauthorization.
 */
namespace Velsara.Terminals.Interfaces
{
    public interface IPurchaseTerminalData
    {
        decimal TotalAmount { get; set; }
        string DocumentNumber { get; set; }
        bool IsPartialApprovementEnabled { get; set; }
        bool IsPreauthorizationEnabled { get; set; }
    }
}
