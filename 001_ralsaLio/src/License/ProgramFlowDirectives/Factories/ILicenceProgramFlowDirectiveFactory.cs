/*
 * Produces a program flow directive of type TProgramFlowDirective from a candidate directive of
 * the same type.
 */
namespace ralsaLio.License.ProgramFlowDirectives.Factories
{
    public interface ILicenceProgramFlowDirectiveFactory<TProgramFlowDirective>
        where TProgramFlowDirective : ILicenceProgramFlowDirective
    {
        TProgramFlowDirective GetLicenceProgramFlowDirectiveFromDirectiveCandidate(TProgramFlowDirective directiveCandidate);
    }
}
