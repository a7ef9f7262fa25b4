using Velsara.Terminals.Enums;

namespace ralsaLio.PaymentTerminals.VariableSymbol
{
    internal interface IVariableSymbolProvider
    {
        /// <summary>
        /// Gives the variable symbol for the given terminal type.
        /// </summary>
        string GetVariableSymbol(PaymentTerminalTypeEnum paymentTerminalType);
    }
}
