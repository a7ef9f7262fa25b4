using ralsaLio.License.ServerDependentServices;

namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    /// <summary>
    /// Directive factory for one licence server; the licence service resolves the one for the
    /// company's sync type.
    /// </summary>
    public interface IServerDependentLicenceProgramFlowDirectiveFactory<TProgramFlowDirective, TServerDependentLicenceService> : ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective>
        where TProgramFlowDirective : ILicenceProgramFlowDirective
        where TServerDependentLicenceService : IServerDependentLicenceService
    {
    }
}
