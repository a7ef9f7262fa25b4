/*
 * Turns a document number into a variable symbol by removing every character other than the digits
 * 0-9, so "INV-17/05" becomes "1705".
 */
using System;
using System.Text.RegularExpressions;

namespace Velsara.Terminals.VariableSymbol
{
    public class NexoVariableSymbolService : IVariableSymbolService<NexoVariableSymbolData>
    {
        public string CreateVariableSymbol(NexoVariableSymbolData variableSymbolData)
        {
            return GetDocumentNumberWithoutNonDigitCharacters(variableSymbolData.DocumentNumber);
        }

        private string GetDocumentNumberWithoutNonDigitCharacters(string documentNumber)
        {
            return Regex.Replace(documentNumber, "[^0-9]", string.Empty);
        }
    }
}
