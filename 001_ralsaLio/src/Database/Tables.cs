namespace ralsaLio.Database
{
    /// <summary>
    /// Names of the company database tables that the table classes and SQL refer to by constant.
    /// </summary>
    public static class Tables
    {
        public const string NumericalSeries = "NumericalSeries";
        public const string NumericalSeriesMph = "NumericalSeriesMph";
        public const string Operation = "Operation";
        public const string PaymentMethod = "PaymentMethod";
        public const string PaymentMethodAccounting = "PaymentMethodAccounting";
        public const string PaymentTerminalLogMessage = "PaymentTerminalLogMessage";
        public const string Printer = "Printer";
        public const string RegistrationNumber = "RegistrationNumber";
    }
}
