using ralsaLio.License.ServerDependentServices;

namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    /// <summary>
    /// Factory which produces license program flow directive 
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.Factories.LicenceProgramFlowDirectiveFactoryBase{TProgramFlowDirective, TServerDependentLicenceService}" />
    public class MphInitLicenceProgramFlowDirectiveFactory : LicenceProgramFlowDirectiveFactoryBase<InitLicenceProgramFlowDirective, MphServerDependentLicenceService>
    {
        /// <summary>
        /// Gets the licence program flow directive from directive candidate. Result directive is further influenced by rest of the licence checks.
        /// </summary>
        /// <param name="directiveCandidate">The directive candidate.</param>
        /// <returns>
        /// Licence program flow directive
        /// </returns>
        public override InitLicenceProgramFlowDirective GetLicenceProgramFlowDirectiveFromDirectiveCandidate(InitLicenceProgramFlowDirective directiveCandidate)
        {
            // For MPH, start-up always continues and no error is shown, whatever the candidate
            // held. ShowError keeps its old value because it is only set in the constructor.
            directiveCandidate.ContinueInit = true;
            directiveCandidate.ErrorMessage = null;
            // Keeps the two flags mutually exclusive: the cash box page opens only when the login
            // form is not shown.
            directiveCandidate.OpenCashBoxPage = !directiveCandidate.ShowLoginForm;

            return directiveCandidate;
        }
    }
}
