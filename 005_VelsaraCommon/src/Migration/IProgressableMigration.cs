namespace Velsara.Common.Migration
{
    /// <summary>
    /// A migration that reports its own progress (0 to 1) while it runs.
    /// </summary>
    public interface IProgressableMigration
    {
        event MigrationProgressChangedHandler ProgressChanged;

        void ResetProgress();

        void FinishProgress();
    }
}
