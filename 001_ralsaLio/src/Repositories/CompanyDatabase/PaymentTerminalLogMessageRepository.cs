using ralsaLio.Models;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro záznamy v LOGu komunikace s platebním terminálem.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.CompanyDatabaseRepositoryBase{ralsaLio.Models.PaymentTerminalLogMessage}" />
    public class PaymentTerminalLogMessageRepository : CompanyDatabaseRepositoryBase<PaymentTerminalLogMessage>
    {
    }
}
