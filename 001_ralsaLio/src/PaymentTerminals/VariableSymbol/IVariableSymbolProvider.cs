using Velsara.Terminals.Enums;

namespace ralsaLio.PaymentTerminals.VariableSymbol
{
    internal interface IVariableSymbolProvider
    {
        /// <summary>
        /// Gives the variable symbol for the given terminal type (a Nexo one from the document number).
        /// </summary>
        string GetVariableSymbol(PaymentTerminalTypeEnum paymentTerminalType, string documentNumber);
    }
}
