/*
 * Wire-level constants for the terminal protocol. They cover the framing bytes, the one-character
 * field and subfield IDs that DataField uses to choose a field type, and the two-character
 * transaction type codes that TransactionTypeField maps to and from TransactionTypeEnum.
 */
namespace Velsara.Terminals.Constants
{
    internal class TerminalConstants
    {
        internal const byte MessageBegin = 0x02;
        internal const byte MessageEnd = 0x03;

        /// <summary>
        /// DataField.ToAsciiBytes writes DataFieldBegin before every field. CustomerDataField puts
        /// GroupSeparator before each of its subfields.
        /// </summary>
        internal const byte DataFieldBegin = 0x1c;
        internal const byte GroupSeparator = 0x1d;

        internal const int HeaderLength = 36;
    }

    /// <summary>
    /// Each ID must be one character, because DataField.ParseDataFieldId reads only the first byte
    /// as the ID.
    /// </summary>
    internal class FieldIds
    {
        internal const string Amount1Fid = "B";
        internal const string CurrencyCodeFid = "I";
        internal const string ApprovalCodeFid = "F";
        internal const string CardBrandFid = "J";
        internal const string PrimaryAccountNumberFid = "P";
        internal const string ResponseCodeFid = "R";
        internal const string InvoiceNumber1Fid = "S";
        internal const string TransactionTypeFid = "T";
        internal const string ServerMessageFid = "g";
        internal const string SequenceIdFid = "i";
        internal const string CustomerDataFid = "9";
    }

    /// <summary>
    /// These IDs are looked up in a table separate from FieldIds. Inside customer data "P" means
    /// partial approval, while at top level it means the card number.
    /// </summary>
    internal class SubfieldIds
    {
        internal const string PartialApprovementFid = "P";
        internal const string PreauthorizationDataFid = "p";
    }

    internal class CurrencyConstants
    {
        /// <summary>
        /// ISO 4217 numeric currency code.
        /// </summary>
        internal const string CZK = "203";
    }

    internal class TransactionTypeConstants
    {
        internal const string NormalPurchase             = "00";
        internal const string Preauthorization           = "01";
        internal const string CompletionOfPreauthorization = "02";
        internal const string Reversal                   = "10";
        internal const string GetAppInfo                 = "80";
        internal const string Passivate = "81";
        internal const string GetLastTransaction = "82";
    }
}
