/*
 * Inputs for a B-protocol variable symbol: the ERC identification, the transaction date and the
 * last four card-number characters.
 */
using System;

namespace Velsara.Terminals.VariableSymbol
{
    public class BProtocolVariableSymbolData : IVariableSymbolData
    {
        public string ErcIdentification { get; set; }
        public DateTime TransactionDate { get; set; }
        public string LastFourCharactersOfCardNumber { get; set; }
    }
}
