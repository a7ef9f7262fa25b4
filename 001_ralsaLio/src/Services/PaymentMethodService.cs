/*
 * Reads payment methods from the company database and can attach their accounting rows. The
 * default payment methods for sale vouchers and other agendas are looked up by Ids held in the
 * company cache, leaving out deleted records. A payment identifier lookup includes deleted records
 * and tries the Id before the numeric PhId. The filtered lists are ordered by name and restricted
 * by the UseInSales or UseInOtherAgendas flags. Some of them also pull every accounting row once
 * and share those rows out to each method.
 */
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace ralsaLio.Services
{
    public class PaymentMethodService : ServiceBase<PaymentMethod, ICompanyDatabase>
    {
        private PaymentMethodRepository PaymentMethodRepository { get; }
        private PaymentMethodAccountingRepository paymentMethodAccountingRepository;

        public PaymentMethodAccountingRepository PaymentMethodAccountingRepository
        {
            get
            {
                // Resolved lazily only when the parameterless constructor was used. The connection
                // constructor sets it through the setter.
                return paymentMethodAccountingRepository
                    ?? (
                        paymentMethodAccountingRepository = ContainerProvider.Resolve<PaymentMethodAccountingRepository>()
                    );
            }

            set
            {
                paymentMethodAccountingRepository = value;
            }
        }

        /// <summary>
        /// Unity uses this constructor. Here the repository gets no explicit connection, and the
        /// accounting repository is left to the lazy getter.
        /// </summary>
        [InjectionConstructor]
        public PaymentMethodService()
        {
            PaymentMethodRepository = new PaymentMethodRepository();
        }

        public PaymentMethodService(DatabaseConnection connection) : base(connection)
        {
            PaymentMethodRepository = new PaymentMethodRepository(connection);
            PaymentMethodAccountingRepository = new PaymentMethodAccountingRepository(connection);
        }

        public PaymentMethod GetSaleVoucherDefaultPaymentMethod()
        {
            Guid? paymentMethodId = CompanyCacheProvider.SaleVouchersDefaultPaymentId;
            PaymentMethod paymentMethod = GetById(paymentMethodId);
            return paymentMethod;
        }

        public PaymentMethod GetOtherAgendasDefaultPaymentMethod()
        {
            Guid? paymentMethodId = CompanyCacheProvider.OtherAgendasDefaultPaymentId;
            PaymentMethod paymentMethod = GetById(paymentMethodId);
            return paymentMethod;
        }

        /// <summary>
        /// A null Id returns null without touching the repository, and deleted records are
        /// excluded.
        /// </summary>
        private PaymentMethod GetById(Guid? paymentMethodId)
        {
            PaymentMethod paymentMethod = null;
            if (paymentMethodId != null)
            {
                paymentMethod = PaymentMethodRepository.Get(paymentMethodId.Value, DeletedRecord.Without);
            }

            return paymentMethod;
        }

        /// <summary>
        /// DeletedRecord.With lets historical payments still resolve after their method is deleted.
        /// When both Id and PhId are null, the result is null.
        /// </summary>
        public PaymentMethod GetByPaymentIdentifier(IPaymentIdentifier paymentIdentifier)
        {
            PaymentMethod paymentMethod = null;
            if (paymentIdentifier.PaymentMethodId != null)
            {
                paymentMethod = PaymentMethodRepository.Get(paymentIdentifier.PaymentMethodId.Value, DeletedRecord.With);
            }
            else if (paymentIdentifier.PaymentMethodPhId != null)
            {
                paymentMethod = PaymentMethodRepository.GetByPhId(paymentIdentifier.PaymentMethodPhId.Value, DeletedRecord.With);
            }
            return paymentMethod;
        }

        public IEnumerable<PaymentMethod> GetAllOrdered(DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            // Sorting ignores case and follows the current culture, so the order can change with
            // the UI culture.
            return GetAll(deletedRecord)
                .OrderBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// The Where is added to what GetQuery returns, and nothing is materialized here. Callers
        /// enumerate the result themselves.
        /// </summary>
        public IEnumerable<PaymentMethod> GetAll(DeletedRecord deletedRecord = DeletedRecord.Without, bool onlyUseInSales = false)
        {
            var query = PaymentMethodRepository.GetQuery(deletedRecord);
            if (onlyUseInSales)
            {
                query = query.Where(i => i.UseInSales);
            }

            return query;
        }

        public IEnumerable<PaymentMethod> GetAllWithAccountings(DeletedRecord deletedRecord = DeletedRecord.Without, bool onlyUseInSales = false)
        {
            return LoadAccountingsToPaymentMethods(GetAll(deletedRecord, onlyUseInSales).ToList());
        }

        public IEnumerable<PaymentMethod> GetOrderedForSaleVoucher(bool loadAccountings, DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            List<PaymentMethod> source = GetAllOrdered(deletedRecord)
                .Where(i => i.UseInSales)
                .ToList();

            if (loadAccountings)
            {
                return LoadAccountingsToPaymentMethods(source);
            }

            return source;
        }

        public IEnumerable<PaymentMethod> GetOrderedForDepositOrWithdrawal()
        {
            // This always leaves out deleted methods and keeps only sale methods whose type is
            // cash or foreign currency. Accountings are always loaded.
            List<PaymentMethod> source = GetAllOrdered()
                .Where(i => i.UseInSales && i.PaymentType.In(PaymentType.cash, PaymentType.foreignCurrency))
                .ToList();

            return LoadAccountingsToPaymentMethods(source);
        }

        /// <summary>
        /// All accounting rows are read once and then filtered per method by PaymentMethodId.
        /// AddRange appends, so entries already on an instance are kept.
        /// </summary>
        private IEnumerable<PaymentMethod> LoadAccountingsToPaymentMethods(IList<PaymentMethod> paymentMethods)
        {
            List<PaymentMethodAccountingHelper> paymentMethodsAccountings = PaymentMethodAccountingRepository.GetPaymentMethodsAccountings().ToList();
            foreach (var paymentMethod in paymentMethods)
            {
                paymentMethod.PaymentMethodAccountings.AddRange(
                    paymentMethodsAccountings.Where(i => i.PaymentMethodId == paymentMethod.Id)
                );
            }

            return paymentMethods;
        }

        /// <summary>
        /// Deleted methods are excluded and accountings are not loaded.
        /// </summary>
        public List<PaymentMethod> GetOrderedForIssueSlip()
        {
            return GetAllOrdered()
                  .Where(x => x.UseInOtherAgendas)
                  .ToList();
        }
    }
}
