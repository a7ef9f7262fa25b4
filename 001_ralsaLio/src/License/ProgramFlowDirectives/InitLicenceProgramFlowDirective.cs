using System;

namespace ralsaLio.License.ProgramFlowDirectives
{
    /// <summary>
    /// Licence program flow directive used on InitActivity.
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.ILicenceProgramFlowDirective" />
    public class InitLicenceProgramFlowDirective : ILicenceProgramFlowDirective
    {
        /// <summary>
        /// Gets or sets a value indicating whether to continue init.
        /// </summary>
        /// <value>
        /// <c>true</c> if continue init; otherwise, <c>false</c>.
        /// </value>
        public bool ContinueInit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the error.
        /// </summary>
        /// <value>
        /// <c>true</c> if error should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowError { get; set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets a value indicating whether to open a cash box page.
        /// </summary>
        /// <value>
        /// <c>true</c> if CashBoxPage should be opened; otherwise, <c>false</c>.
        /// </value>
        public bool OpenCashBoxPage { get; set; }

        /// <summary>
        /// Gets a value indicating whether to show the login form.
        /// </summary>
        /// <value>
        /// <c>true</c> if login form should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowLoginForm { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InitLicenceProgramFlowDirective"/> class.
        /// </summary>
        /// <param name="loginSuccessfull">true to continue init.</param>
        /// <param name="loginErrorMessage">The error message.</param>
        /// <param name="openCashBoxPage">true to open cash box page.</param>
        /// <param name="showLoginForm">true to show login form</param>
        /// <exception cref="System.ArgumentException">Constructor parameters 'openCashBoxPage' and 'showLoginForm' cannot be both TRUE!</exception>
        public InitLicenceProgramFlowDirective(bool loginSuccessfull, string loginErrorMessage = null, bool openCashBoxPage = false, bool showLoginForm = false)
        {
            // The two targets exclude each other; the check runs only here, so setting the
            // properties later is not validated.
            if (showLoginForm && openCashBoxPage)
            {
                throw new ArgumentException("Constructor parameters 'openCashBoxPage' and 'showLoginForm' cannot be both TRUE!");
            }

            ContinueInit = loginSuccessfull;
            ErrorMessage = loginErrorMessage;
            // Derived only once; assigning ErrorMessage later does not update ShowError. Both null
            // and "" mean no error is shown.
            ShowError = !string.IsNullOrEmpty(ErrorMessage);
            OpenCashBoxPage = openCashBoxPage;
            ShowLoginForm = showLoginForm;
        }
    }
}
