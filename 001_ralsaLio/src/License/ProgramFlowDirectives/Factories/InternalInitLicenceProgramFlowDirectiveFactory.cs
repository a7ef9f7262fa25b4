using ralsaLio.License.ServerDependentServices;

namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    /// <summary>
    /// Factory which produces license program flow directive 
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.Factories.LicenceProgramFlowDirectiveFactoryBase{TProgramFlowDirective, TServerDependentLicenceService}" />
    public class InternalInitLicenceProgramFlowDirectiveFactory : LicenceProgramFlowDirectiveFactoryBase<InitLicenceProgramFlowDirective, InternalServerDependentLicenceService>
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
            // Login form is never shown for the internal service. The ArgumentException guard from
            // the constructor is not applied to this change.
            directiveCandidate.ShowLoginForm = false;
            return directiveCandidate;
        }
    }
}
