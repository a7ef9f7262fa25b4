/*
 * Input for a Nexo variable symbol: the document number alone.
 */
namespace Velsara.Terminals.VariableSymbol
{
    public class NexoVariableSymbolData : IVariableSymbolData
    {
        public string DocumentNumber { get; set; }
    }
}
