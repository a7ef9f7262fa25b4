using System;
using System.Collections.Generic;
using ralsaLio.Converters;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using Velsara.Terminals.Enums;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>Repozitář pro účtování pro způsob úhrady.</summary>
    /// <seealso cref="CompanyDatabaseRepositoryBase{TEntity}"/>
    public class PaymentMethodAccountingRepository : PhSyncRepositoryBase<PaymentMethodAccounting>
    {
        /// <summary>Initializes a new instance of the <see cref="PaymentMethodAccountingRepository"/> class.</summary>
        [InjectionConstructor]
        public PaymentMethodAccountingRepository()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="PaymentMethodAccountingRepository"/> class.</summary>
        /// <param name="connection">The connection.</param>
        public PaymentMethodAccountingRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Vrátí účtování pro způsob úhrady dle centra pokladny a dle platebního terminálu - jen takové, které jsou associované s nějakým terminálem!
        /// </summary>
        /// <param name="cashboxCentre">Středisko pokladny (může být null - znamená, že pokladna nemá SP)</param>
        /// <param name="selectedPaymentTerminal">Vybraný platební terminál.</param>
        /// <returns></returns>
        public IEnumerable<PaymentMethodAccounting> GetAccountingsWithAssociatedTerminal(int? cashboxCentre, PaymentTerminalTypeEnum selectedPaymentTerminal)
        {
            // The terminal enum is converted back to the value stored in
            // BankAccount.PaymentTerminal, because the column is compared as a quoted string
            // rather than as the enum.
            var terminalConverter = new PaymentTerminalConverter();
            var convertedTerminal = terminalConverter.ConvertBack(selectedPaymentTerminal);
            // Accountings without a centre always match. A centre-specific row is added only when
            // the cashbox has a centre, e.g. centre 5 gives "(pma.Centre IS NULL OR pma.Centre =
            // 5)" and null gives "(pma.Centre IS NULL)".
            var associationQuery = $"(pma.{nameof(PaymentMethodAccounting.Centre)} IS NULL" + (cashboxCentre.HasValue ? $" OR pma.{nameof(PaymentMethodAccounting.Centre)} = {cashboxCentre.Value}" : string.Empty) + ")";
            // The inner join drops accountings whose bank account is missing, so only rows tied to
            // a terminal are returned. As in GetPaymentMethodAccountings, rows marked deleted are
            // excluded.
            var query = $"SELECT pma.{nameof(PaymentMethodAccounting.PaymentMethodId)}, pma.{nameof(PaymentMethodAccounting.BankAccountId)} FROM {nameof(PaymentMethodAccounting)} as pma " + $"INNER JOIN {nameof(BankAccount)} as ba ON pma.{nameof(PaymentMethodAccounting.BankAccountId)} == ba.{nameof(BankAccount.Id)} " + $"WHERE ba.{nameof(BankAccount.PaymentTerminal)} == '{convertedTerminal}' AND pma.{nameof(PaymentMethodAccounting.IsDeleted)} == 0 AND {associationQuery};";
            var result = Connection.Query<PaymentMethodAccounting>(query);

            return result;
        }

        /// <summary>Gets the payment methods accountings.</summary>
        /// <returns>Zobecněné pro způsoby úhrady i záložky</returns>
        public IEnumerable<PaymentMethodAccountingHelper> GetPaymentMethodsAccountings() => GetPaymentMethodAccountings(null);

        /// <summary>
        /// Gets the payment methods accountings by method identifier.
        /// </summary>
        /// <param name="paymentMethodId">PhId of PaymentMethod or Id of DocumentType.</param>
        /// <returns></returns>
        public IEnumerable<PaymentMethodAccountingHelper> GetPaymentMethodAccountings(Guid? paymentMethodId)
        {
            // PaymentTerminal is read from the joined bank account so each helper carries its
            // terminal, and accountings without a matching bank account are left out.
            var query = $"SELECT pma.{nameof(PaymentMethodAccounting.PaymentMethodId)}, pma.{nameof(PaymentMethodAccounting.BankAccountId)}, pma.{nameof(PaymentMethodAccounting.Centre)}, ba.{nameof(BankAccount.PaymentTerminal)} FROM {nameof(PaymentMethodAccounting)} as pma " + $"INNER JOIN {nameof(BankAccount)} as ba ON pma.{nameof(PaymentMethodAccounting.BankAccountId)} == ba.{nameof(BankAccount.Id)}";
            // Deleted accountings are always excluded, with or without a payment method filter.
            var whereCondition = $" WHERE pma.{nameof(PaymentMethodAccounting.IsDeleted)} == 0";
            if (paymentMethodId.HasValue)
            {
                // The Guid is written as a quoted literal, so the stored column must hold the same
                // text form of the Guid for the comparison to match.
                whereCondition += $" AND pma.{nameof(PaymentMethodAccounting.PaymentMethodId)} == '{paymentMethodId.Value}'";
            }
            query += whereCondition + ";";
            var result = Connection.Query<PaymentMethodAccountingHelper>(query);

            return result;
        }
    }
}
