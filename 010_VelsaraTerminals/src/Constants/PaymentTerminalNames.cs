/*
 * Public string constants that name each supported payment terminal, pairing a device maker with a
 * bank or payment provider. Because they are const, each value is compiled into any assembly that
 * uses it, so changing one requires rebuilding those callers.
 */
namespace Velsara.Terminals.Constants
{
    public static class PaymentTerminalNames
    {
        public const string IngenicoCs = "Ingenico Česká spořitelna";
#pragma warning disable CS1591 // Chybí komentář XML pro typ nebo člena viditelného mimo zkompilovanou sestavu.
        public const string IngenicoCsob = "Ingenico ČSOB";
        public const string IngenicoKb = "Ingenico KB";
        public const string IngenicoRaiffeisen = "Ingenico Raiffeisen";
        public const string IngenicoUnicredit = "Ingenico Unicredit";
        public const string VerifoneCsob = "Verifone ČSOB";
        public const string VerifoneUnicredit = "Verifone Unicredit";
        public const string YomaniKb = "YOMANI KB";
        public const string PaxComGate = "PAX ComGate";
        public const string IngenicoMoneta = "Ingenico MONETA";
        public const string SunmiNexo = "Sunmi Nexo";

        /// <summary>
        /// The SmartPay variants have their own names, separate from the plain Ingenico KB and
        /// YOMANI KB entries.
        /// </summary>
        public const string IngenicoKbSmartPay = "Ingenico KB SmartPay";
        public const string YomaniKbSmartPay = "YOMANI KB SmartPay";
#pragma warning restore CS1591 // Chybí komentář XML pro typ nebo člena viditelného mimo zkompilovanou sestavu.
    }
}
