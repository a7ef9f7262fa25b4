/*
 * Adds three kinds of sale voucher to the common filter settings. Initialize turns on all three
 * kinds after the base defaults. GetFilterWhereSubconditions first yields the base conditions and
 * then, for the sale voucher table only, yields one IN condition on SaleVoucherType, and only when
 * some kind is off.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ralsaLio.Constants;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Filter that also chooses which kinds of sale voucher to show: sale vouchers, deposits and
    /// withdrawals. The kinds apply only to the sale voucher table.
    /// </summary>
    public abstract class DocumentTypeSupportFilterBase : DocumentFilterBase
    {
        private bool isSaleVoucher;
        private bool isDeposit;
        private bool isWithdrawal;

        public bool IsSaleVoucher
        {
            get => isSaleVoucher;
            set => SetProperty(ref isSaleVoucher, value);
        }

        public bool IsDeposit
        {
            get => isDeposit;
            set => SetProperty(ref isDeposit, value);
        }

        public bool IsWithdrawal
        {
            get => isWithdrawal;
            set => SetProperty(ref isWithdrawal, value);
        }

        /// <summary>
        /// True when any kind of sale voucher is chosen.
        /// </summary>
        [JsonIgnore]
        public bool IsSaleVoucherType => IsSaleVoucher || IsDeposit || IsWithdrawal;

        public override void Initialize()
        {
            base.Initialize();
            // The base sets the date, amount and sync defaults first; then every kind is turned
            // on, so a default filter adds no kind condition.
            IsSaleVoucher = true;
            IsDeposit = true;
            IsWithdrawal = true;
        }

        public override IEnumerable<FilterWhereSubcondition> GetFilterWhereSubconditions<TDocument>()
        {
            foreach (var subcondition in base.GetFilterWhereSubconditions<TDocument>())
                yield return subcondition;

            // && binds tighter than ||, so the method stops when the table is not Document (or a
            // type derived from it) or when all three kinds are on.
            if (!typeof(Document).IsAssignableFrom(typeof(TDocument)) || IsSaleVoucher && IsDeposit && IsWithdrawal)
                yield break;

            // With the deposit kind off, the list holds the SaleVoucher and Withdrawal values.
            // With all three kinds off, the list is empty and the IN condition matches no row.
            var saleVoucherTypes = new List<int>();
            if (IsSaleVoucher)
                saleVoucherTypes.Add((int)SaleVoucherType.SaleVoucher);
            if (IsDeposit)
                saleVoucherTypes.Add((int)SaleVoucherType.Deposit);
            if (IsWithdrawal)
                saleVoucherTypes.Add((int)SaleVoucherType.Withdrawal);

            yield return CreateInSubcondition(nameof(Document.SaleVoucherType), saleVoucherTypes);
        }
    }
}
