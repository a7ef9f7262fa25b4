/*
 * Builds a variable symbol string; the in modifier lets a service for base data stand in for
 * derived data.
 */
namespace Velsara.Terminals.VariableSymbol
{
    public interface IVariableSymbolService<in TVariableSymbolData> where TVariableSymbolData : IVariableSymbolData
    {
        string CreateVariableSymbol(TVariableSymbolData variableSymbolData);
    }
}
