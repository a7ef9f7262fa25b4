namespace ralsaLio.License.ProgramFlowDirectives
{
    /// <summary>
    /// Licence program flow directive used for specifying whether license restoring action should be performed.
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.ILicenceProgramFlowDirective" />
    public class RestoreLicenceProgramFlowDirective : ILicenceProgramFlowDirective
    {
        /// <summary>
        /// Gets or sets a value indicating whether to continue with restoring the licence.
        /// </summary>
        /// <value>
        /// <c>true</c> if license restoring action can continue; <c>false</c> if license restoring action chould be canceled.
        /// </value>
        public bool CanCountinueRestoring { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreLicenceProgramFlowDirective"/> class.
        /// </summary>
        /// <param name="canCountinueRestoring">True if restore action can continue with restoring the licence.</param>
        public RestoreLicenceProgramFlowDirective(bool canCountinueRestoring)
        {
            // True lets the restore action continue; false cancels it.
            CanCountinueRestoring = canCountinueRestoring;
        }
    }
}
