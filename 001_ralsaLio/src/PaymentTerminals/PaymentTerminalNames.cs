namespace ralsaLio.PaymentTerminals
{
    /// <summary>
    /// Base constants of API PaymentTerminal
    /// </summary>
    public static class PaymentTerminalNames
    {
        /// <summary>
        /// The Ingenico Česká spořitelna.
        /// </summary>
        public const string IngenicoCs = "Ingenico Česká spořitelna";

        /// <summary>
        /// The Ingenico ČSOB.
        /// </summary>
        public const string IngenicoCsob = "Ingenico ČSOB";

        /// <summary>
        /// The Ingenico KB.
        /// </summary>
        public const string IngenicoKb = "Ingenico KB";

        /// <summary>
        /// The Ingenico Raiffeisen.
        /// </summary>
        public const string IngenicoRaiffeisen = "Ingenico Raiffeisen";

        /// <summary>
        /// The Ingenico Unicredit.
        /// </summary>
        public const string IngenicoUnicredit = "Ingenico Unicredit";

        /// <summary>
        /// The Verifone ČSOB.
        /// </summary>
        public const string VerifoneCsob = "Verifone ČSOB";

        /// <summary>
        /// The Verifone Unicredit.
        /// </summary>
        public const string VerifoneUnicredit = "Verifone Unicredit";

        /// <summary>
        /// The YOMANI KB.
        /// </summary>
        public const string YomaniKb = "YOMANI KB";

        /// <summary>
        /// The PAX ComGate.
        /// </summary>
        public const string PaxComGate = "PAX ComGate";

        /// <summary>
        /// Sunmi Nexo.
        /// </summary>
        public const string Sunmi = "Sunmi Nexo";
    }
}
