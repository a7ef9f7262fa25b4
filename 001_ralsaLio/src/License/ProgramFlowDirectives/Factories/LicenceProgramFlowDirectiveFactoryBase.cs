using ralsaLio.License.ServerDependentServices;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    /// <summary>
    /// Factory which produces license program flow directives.
    /// </summary>
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class LicenceProgramFlowDirectiveFactoryBase<TProgramFlowDirective, TServerDependentLicenceService> : IServerDependentLicenceProgramFlowDirectiveFactory<TProgramFlowDirective, TServerDependentLicenceService> 
        where TProgramFlowDirective : ILicenceProgramFlowDirective
        where TServerDependentLicenceService : IServerDependentLicenceService
    {
        /// <summary>
        /// Gets the licence program flow directive from directive candidate. Result directive is further influenced by rest of the licence checks.
        /// </summary>
        /// <param name="directiveCandidate">The directive candidate.</param>
        /// <returns>Licence program flow directive</returns>
        public abstract TProgramFlowDirective GetLicenceProgramFlowDirectiveFromDirectiveCandidate(TProgramFlowDirective directiveCandidate);
    }
}
