/*
 * Builds the variable symbol for a terminal payment, choosing the library's generator by terminal
 * type.
 */
using ralsaLio.Exceptions;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Velsara.Terminals.Enums;
using Velsara.Terminals.VariableSymbol;
using System;

namespace ralsaLio.PaymentTerminals.VariableSymbol
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class VariableSymbolProvider : IVariableSymbolProvider
    {
        #region Public Methods

        /// <summary>
        /// Creates the variable symbol in the format of the given terminal protocol. The Ingenico
        /// ČSOB and YOMANI KB terminals share the B-protocol format.
        /// </summary>
        public string GetVariableSymbol(PaymentTerminalTypeEnum paymentTerminalType, string documentNumber)
        {
            switch (paymentTerminalType)
            {
                case PaymentTerminalTypeEnum.IngenicoCsob:
                case PaymentTerminalTypeEnum.YomaniKb:
                    BProtocolVariableSymbolService BProtocoleService = new BProtocolVariableSymbolService();
                    // This symbol ignores documentNumber. Its inputs are the ERC identification
                    // from the cached company settings and today's local date, so calls on the
                    // same day with the same settings get identical input.
                    return BProtocoleService.CreateVariableSymbol(new BProtocolVariableSymbolData
                    {
                        ErcIdentification = CompanyCacheProvider.Settings.TerminalErcId,
                        TransactionDate = DateTime.Today
                    });
                case PaymentTerminalTypeEnum.SunmiNexo:
                    NexoVariableSymbolService nexoService = new NexoVariableSymbolService();
                    // Only this path uses the document number.
                    return nexoService.CreateVariableSymbol(new NexoVariableSymbolData { DocumentNumber = documentNumber });
                default:
                    // Any terminal type without a case, including enum values added later, throws
                    // instead of returning a symbol.
                    throw new EnumValueNotImplementedException<PaymentTerminalTypeEnum>(paymentTerminalType);
            }
        }

        #endregion
    }
}
