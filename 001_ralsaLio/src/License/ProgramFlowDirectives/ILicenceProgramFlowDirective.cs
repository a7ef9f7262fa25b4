namespace ralsaLio.License.ProgramFlowDirectives
{
    /// <summary>
    /// What the program does after a licence check; each kind of check has its own directive.
    /// </summary>
    public interface ILicenceProgramFlowDirective
    {
    }
}
