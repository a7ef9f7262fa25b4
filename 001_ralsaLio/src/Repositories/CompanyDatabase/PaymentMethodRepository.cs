using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using Unity;

/// <summary>
/// Repozitář pro způsoby úhrady.
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro způsob úhrady.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.PhSyncRepositoryBase{ralsaLio.Models.PaymentMethod}" />
    public class PaymentMethodRepository : PhSyncRepositoryBase<PaymentMethod>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentMethodRepository"/> class.
        /// </summary>
        [InjectionConstructor]
        public PaymentMethodRepository()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentMethodRepository"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public PaymentMethodRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Gets all payment methods ids and PhIds .
        /// </summary>
        /// <returns></returns>
        public List<IdPhIdHolder> GetPaymentMethodIdsAndPhIds()
            => Connection.Query<IdPhIdHolder>($"SELECT {nameof(PaymentMethod.Id)}, {nameof(PaymentMethod.PhId)} FROM {nameof(PaymentMethod)} WHERE {nameof(PaymentMethod.IsDeleted)} = 0;");

        /// <summary>
        /// Gets payment method id and PhId by PhId.
        /// </summary>
        /// <param name="phId">The ph identifier.</param>
        /// <returns></returns>
        public IdPhIdHolder GetPaymentMethodIdAndPhId(int phId)
            => GetPaymentMethodIdsAndPhIds().FirstOrDefault(i => i.PhId == phId);

        /// <summary>
        /// Gets the payment method eet flags.
        /// </summary>
        /// <returns></returns>
        public List<PaymentMethodEetFlag> GetPaymentMethodEetFlags()
            => Connection.Query<PaymentMethodEetFlag>($"SELECT {nameof(PaymentMethod.Id)}, {nameof(PaymentMethod.PhId)}, {nameof(PaymentMethod.Eet)} FROM {nameof(PaymentMethod)};");
    }
}
