namespace Velsara.Terminals.VariableSymbol
{
    /// <summary>
    /// Input from which a variable symbol service creates the variable symbol.
    /// </summary>
    public interface IVariableSymbolData
    {
    }
}
