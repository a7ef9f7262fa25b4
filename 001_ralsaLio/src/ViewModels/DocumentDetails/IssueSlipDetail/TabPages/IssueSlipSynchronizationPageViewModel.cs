/*
 * Supplies the synchronization tab of the issue slip detail, all read-only and derived from the
 * parent's current document on each read. The shown date depends on the company's sync type
 * setting, and the note text and visibility depend on the document's PhSyncStatus. Because nothing
 * is stored, the parent calls RaisePropertyChangedAfterDocumentSet after a new document is
 * assigned so bindings re-read these values.
 */
namespace ralsaLio.ViewModels.DocumentDetails.IssueSlipDetail.TabPages
{
    using System;
    using System.Threading.Tasks;
    using Constants;
    using Resources;
    using Velsara.Common.Extensions;
    using ViewModels.BaseViewModels;

    public class IssueSlipSynchronizationPageViewModel : ReadOnlyTabPageViewModelBase<IssueSlipDetailPageViewModel>
    {
        #region --- Public Members ---

        /// <summary>
        /// For the MPohoda sync type the server modification date is shown, otherwise PhSyncDate;
        /// both are null while no document is set. The setting is read again on every access.
        /// </summary>
        public DateTimeOffset? SynchronizationDate => Utils.CompanyCacheProvider.Settings.SyncType == SyncTypeEnum.MPohoda ? this.ParentViewModel.Document?.ServerModifiedDate : this.ParentViewModel.Document?.PhSyncDate;

        /// <summary>
        /// With no document, the lifted comparison of null against NotSynchronized yields true, so
        /// the date row counts as visible.
        /// </summary>
        public bool IsPhSyncDateVisible => this.ParentViewModel.Document?.PhSyncStatus != SyncStatusEnum.NotSynchronized;

        public string PhSyncNote
        {
            get
            {
                if (this.ParentViewModel.Document != null)
                {
                    if (this.ParentViewModel.Document.PhSyncStatus.In(SyncStatusEnum.Error, SyncStatusEnum.SynchronizedWithWarning))
                    {
                        return this.ParentViewModel.Document.PhSyncNote;
                    }

                    // For this status the note is not taken from the document but built from
                    // resource strings, with the issue slip wording inserted into the confirmation
                    // text.
                    if (this.ParentViewModel.Document.PhSyncStatus == SyncStatusEnum.Synchronized)
                    {
                        return string.Format(Strings.PhSyncConfirmationNotImported, Strings.IssueSlipWithSecondGramaticalCaseLowerCase);
                    }
                }

                // Reached when no document is set or when the status matches neither branch above.
                return string.Empty;
            }
        }

        public bool IsPhSyncNoteVisible
        {
            get
            {
                // The values passed here are those handled by the two note branches in PhSyncNote,
                // so the note is marked visible exactly for the statuses that can produce
                // non-empty text there.
                if (this.ParentViewModel.Document != null && this.ParentViewModel.Document.PhSyncStatus.In(SyncStatusEnum.Error, SyncStatusEnum.SynchronizedWithWarning, SyncStatusEnum.Synchronized))
                {
                    return true;
                }

                return false;
            }
        }
        #endregion --- Public Members ---

        #region --- Constructor ---

        public IssueSlipSynchronizationPageViewModel(IssueSlipDetailPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion --- Constructor ---

        #region --- Override Methods ---

        protected override Task ExecuteInitializeViewModel()
        {
            return Task.CompletedTask;
        }

        #endregion --- Override Methods ---

        #region --- Public Methods ---

        /// <summary>
        /// The note text is raised before its visibility flag, and the date flag before the date.
        /// </summary>
        public void RaisePropertyChangedAfterDocumentSet()
        {
            this.RaisePropertyChanged(nameof(this.PhSyncNote));
            this.RaisePropertyChanged(nameof(this.IsPhSyncNoteVisible));

            this.RaisePropertyChanged(nameof(this.IsPhSyncDateVisible));
            this.RaisePropertyChanged(nameof(this.SynchronizationDate));
        }

        #endregion --- Public Methods ---
    }
}
