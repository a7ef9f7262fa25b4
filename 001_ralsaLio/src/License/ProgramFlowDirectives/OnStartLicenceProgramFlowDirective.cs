namespace ralsaLio.License.ProgramFlowDirectives
{
    /// <summary>
    /// Licence program flow directive used on InitActivity.
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.ILicenceProgramFlowDirective" />
    public class OnStartLicenceProgramFlowDirective : ILicenceProgramFlowDirective
    {
        /// <summary>
        /// Gets or sets a value indicating whether to open a cash box page.
        /// </summary>
        /// <value>
        /// <c>true</c> if CashBoxPage should be opened; otherwise, <c>false</c>.
        /// </value>
        public bool OpenCashBoxPage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnStartLicenceProgramFlowDirective"/> class.
        /// </summary>
        /// <param name="openCashBoxPage">true to open cash box page.</param>
        public OnStartLicenceProgramFlowDirective(bool openCashBoxPage)
        {
            // No validation here; OnStart factories may overwrite the value afterwards.
            OpenCashBoxPage = openCashBoxPage;
        }
    }
}
