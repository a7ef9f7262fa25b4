/*
 * Reads payment-method identifiers from the PaymentMethod table through the connection inherited
 * from the sync repository base. The single lookup loads every live Id/PhId pair and filters them
 * in memory, returning null when no match exists. The flag query includes soft-deleted rows.
 */
using Unity;
using ralsaLio.Models;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models.Helpers;
using ralsaLio.Utils;

namespace ralsaLio.Repositories
{
    public class PaymentMethodRepository : PhSyncRepositoryBase<PaymentMethod>
    {
        [InjectionConstructor]
        public PaymentMethodRepository() : base()
        {
        }

        public PaymentMethodRepository(DatabaseConnection connection) : base(connection)
        {
        }

        public List<IdPhIdHolder> GetPaymentMethodIdsAndPhIds()
        {
            return Connection.Query<IdPhIdHolder>($"SELECT Id, PhId FROM {nameof(PaymentMethod)} WHERE IsDeleted = 0;");
        }

        public IdPhIdHolder GetPaymentMethodIdAndPhId(int phId)
        {
            return GetPaymentMethodIdsAndPhIds().FirstOrDefault(i => i.PhId == phId);
        }

        public List<PaymentMethodEetFlag> GetPaymentMethodEetFlags()
        {
            return Connection.Query<PaymentMethodEetFlag>($"SELECT Id, PhId, Eet FROM {nameof(PaymentMethod)};");
        }
    }
}
