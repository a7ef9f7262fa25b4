namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Filter of the reports, which cover sale vouchers and issue slips.
    /// </summary>
    public class ReportsFilter : DocumentTypeSupportFilterBase
    {
        private bool isIssueSlip;

        public bool IsIssueSlip
        {
            get => isIssueSlip;
            set => SetProperty(ref isIssueSlip, value);
        }

        public override void Initialize()
        {
            base.Initialize();
            IsIssueSlip = true;
        }
    }
}
