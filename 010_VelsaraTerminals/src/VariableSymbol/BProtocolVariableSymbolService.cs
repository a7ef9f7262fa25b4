/*
 * Builds a variable symbol by joining the transaction date formatted as yyyyMMdd, then the ERC
 * identification, then the last four card characters, in that order and with no separators.
 */
using System;

namespace Velsara.Terminals.VariableSymbol
{
    public class BProtocolVariableSymbolService : IVariableSymbolService<BProtocolVariableSymbolData>
    {
        public string CreateVariableSymbol(BProtocolVariableSymbolData variableSymbolData)
        {
            return GetTransactionDateAsText(variableSymbolData.TransactionDate) + variableSymbolData.ErcIdentification + variableSymbolData.LastFourCharactersOfCardNumber;
        }

        private string GetTransactionDateAsText(DateTime transactionDate)
        {
            return transactionDate.ToString("yyyyMMdd");
        }
    }
}
