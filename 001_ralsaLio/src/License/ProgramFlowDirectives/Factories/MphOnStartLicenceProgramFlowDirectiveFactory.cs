using ralsaLio.License.ServerDependentServices;

namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    /// <summary>
    /// Factory which produces license program flow directive
    /// </summary>
    /// <seealso cref="ralsaLio.License.ProgramFlowDirectives.Factories.LicenceProgramFlowDirectiveFactoryBase{TProgramFlowDirective, TServerDependentLicenceService}" />
    public class MphOnStartLicenceProgramFlowDirectiveFactory : LicenceProgramFlowDirectiveFactoryBase<OnStartLicenceProgramFlowDirective, MphServerDependentLicenceService>
    {
        /// <summary>
        /// Gets the licence program flow directive from directive candidate. Result directive is further influenced by rest of the licence checks.
        /// </summary>
        /// <param name="directiveCandidate">The directive candidate.</param>
        /// <returns>
        /// Licence program flow directive
        /// </returns>
        public override OnStartLicenceProgramFlowDirective GetLicenceProgramFlowDirectiveFromDirectiveCandidate(OnStartLicenceProgramFlowDirective directiveCandidate)
        {
            // For MPH the cash box page always opens on start.
            directiveCandidate.OpenCashBoxPage = true;
            return directiveCandidate;
        }
    }
}
