/*
 * Adds EET states to the sale voucher filter. Seven flags start on. GetEetStatuses turns six of
 * them into a list of statuses, and two of those flags each cover two statuses. That list drives
 * both the WHERE conditions for the Document table and MeetsDocumentEetFilterCriteria, which
 * checks a receipt already in memory. The seventh flag, when off, hides receipts sent in
 * verification mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Eet;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Filter of the sale voucher list, which also chooses the EET states to show. Receipts sent
    /// in the EET verification mode are shown only while EetIsVerificationSendingMode is on.
    /// </summary>
    public class SaleVoucherFilter : DocumentTypeSupportFilterBase
    {
        private bool eetSuccess;
        private bool eetSuccessWithWarning;
        private bool eetWaitingOrSimplified;
        private bool eetErrorOrInvalidData;
        private bool eetDoNotSend;
        private bool eetDoNotEnter;
        private bool eetIsVerificationSendingMode;

        public bool EetSuccess
        {
            get => eetSuccess;
            set => SetProperty(ref eetSuccess, value);
        }

        public bool EetSuccessWithWarning
        {
            get => eetSuccessWithWarning;
            set => SetProperty(ref eetSuccessWithWarning, value);
        }

        public bool EetWaitingOrSimplified
        {
            get => eetWaitingOrSimplified;
            set => SetProperty(ref eetWaitingOrSimplified, value);
        }

        public bool EetErrorOrInvalidData
        {
            get => eetErrorOrInvalidData;
            set => SetProperty(ref eetErrorOrInvalidData, value);
        }

        public bool EetDoNotSend
        {
            get => eetDoNotSend;
            set => SetProperty(ref eetDoNotSend, value);
        }

        public bool EetDoNotEnter
        {
            get => eetDoNotEnter;
            set => SetProperty(ref eetDoNotEnter, value);
        }

        public bool EetIsVerificationSendingMode
        {
            get => eetIsVerificationSendingMode;
            set => SetProperty(ref eetIsVerificationSendingMode, value);
        }

        public override void Initialize()
        {
            base.Initialize();
            EetSuccess = true;
            EetSuccessWithWarning = true;
            EetWaitingOrSimplified = true;
            EetErrorOrInvalidData = true;
            EetDoNotSend = true;
            EetDoNotEnter = true;
            EetIsVerificationSendingMode = true;
        }

        /// <summary>
        /// The same EET rule as the WHERE conditions, for a receipt already in memory.
        /// </summary>
        public bool MeetsDocumentEetFilterCriteria(Document document)
        {
            // Only the EET state and verification mode are checked here, not the dates, amounts,
            // sync states or kinds. A null or false verification flag passes whether or not the
            // filter flag is on.
            return GetEetStatuses().Contains(document.EetStatus)
                && (EetIsVerificationSendingMode || document.EetIsVerificationSendingMode != true);
        }

        /// <summary>
        /// The base conditions come first, so the sync and kind conditions come before the EET
        /// ones; all of them are joined with AND.
        /// </summary>
        public override IEnumerable<FilterWhereSubcondition> GetFilterWhereSubconditions<TDocument>()
        {
            foreach (var subcondition in base.GetFilterWhereSubconditions<TDocument>())
                yield return subcondition;

            // Tables other than Document (or types derived from it) get the base conditions only.
            if (!typeof(Document).IsAssignableFrom(typeof(TDocument)))
                yield break;

            var eetStatuses = GetEetStatuses();
            // The IN condition is left out only when the list is as long as the enum. With every
            // flag off, the list is empty and no receipt matches.
            if (eetStatuses.Count < Enum.GetValues(typeof(DocumentEetStatusEnum)).Length)
                yield return CreateInSubcondition(nameof(Document.EetStatus), eetStatuses.Select(status => (int)status));

            // IS NOT 1 keeps rows whose flag is 0 or NULL, matching the != true test in
            // MeetsDocumentEetFilterCriteria.
            if (!EetIsVerificationSendingMode)
                yield return new FilterWhereSubcondition($"{nameof(Document.EetIsVerificationSendingMode)} IS NOT 1", true);
        }

        private List<DocumentEetStatusEnum> GetEetStatuses()
        {
            var eetStatuses = new List<DocumentEetStatusEnum>();
            if (EetSuccess)
                eetStatuses.Add(DocumentEetStatusEnum.Success);
            if (EetSuccessWithWarning)
                eetStatuses.Add(DocumentEetStatusEnum.SuccessWithWarning);
            // One flag adds two statuses: Waiting and SimplifiedMode. The error flag below works
            // the same way for Error and InvalidData.
            if (EetWaitingOrSimplified)
                eetStatuses.AddRange(new[] { DocumentEetStatusEnum.Waiting, DocumentEetStatusEnum.SimplifiedMode });
            if (EetErrorOrInvalidData)
                eetStatuses.AddRange(new[] { DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData });
            if (EetDoNotSend)
                eetStatuses.Add(DocumentEetStatusEnum.DoNotSend);
            if (EetDoNotEnter)
                eetStatuses.Add(DocumentEetStatusEnum.DoNotEnter);
            return eetStatuses;
        }
    }
}
