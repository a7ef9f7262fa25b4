namespace ralsaLio.License.ProgramFlowDirectives
{
    /// <summary>
    /// Licence program flow directive used for specifying whether user can open certain agenda.
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.ILicenceProgramFlowDirective" />
    public class AgendaLicenceProgramFlowDirective : ILicenceProgramFlowDirective
    {
        /// <summary>
        /// Gets or sets a value indicating whether licence allows to open an agenda.
        /// </summary>
        /// <value>
        /// <c>true</c> if licence allows to open an agenda; otherwise, <c>false</c>.
        /// </value>
        public bool CanOpenAgenda { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AgendaLicenceProgramFlowDirective"/> class.
        /// </summary>
        /// <param name="exitApp">True if licence allows to open agenda.</param>
        public AgendaLicenceProgramFlowDirective(bool exitApp)
        {
            // ResolveLicence returns this value as its decision on whether an agenda may be
            // opened.
            CanOpenAgenda = exitApp;
        }
    }
}
