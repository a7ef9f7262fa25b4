/*
 * Turns migration-service events into text for two progress reporters: one counts through all
 * migrations, the other shows the current migration's percentage. Initialize subscribes to the
 * service's three events and must run before migrating. Dispose runs once: it clears the
 * per-migration text, unsubscribes and drops every reference.
 */
using System;
using Velsara.Common.Migration;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Migration
{
  [IocRegisterIncludingInterfacesAsMultiInstance]
  internal class MigrationExecutor : IMigrationExecutor, IDisposable
  {
    private bool disposed;

    private IMigrationService MigrationService { get; set; }

    /// <summary>
    /// Set by the started event and used as the total in the later "n/total" messages.
    /// </summary>
    private int MigrationCount { get; set; }

    private IProgress<string> AllMigrationsProgress { get; set; }

    public IProgress<string> SingleMigrationProgress { get; set; }

    public void Initialize(IMigrationService migrationService, IProgress<string> allMigrationsProgress, IProgress<string> singleMigrationProgress)
    {
      MigrationService = migrationService;
      AllMigrationsProgress = allMigrationsProgress;
      SingleMigrationProgress = singleMigrationProgress;
      MigrationService.MigrationsStarted += OnMigrationsStarted;
      MigrationService.MigrationBegan += OnMigrationBegan;
      MigrationService.MigrationProgressChanged += OnMigrationProgressChanged;
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposed)
      {
        return;
      }

      if (disposing)
      {
        // Clears the per-migration text before unsubscribing, so no stale percentage stays on
        // display.
        SingleMigrationProgress?.Report(string.Empty);
        MigrationService.MigrationProgressChanged -= OnMigrationProgressChanged;
        MigrationService.MigrationBegan -= OnMigrationBegan;
        MigrationService.MigrationsStarted -= OnMigrationsStarted;
        SingleMigrationProgress = null;
        AllMigrationsProgress = null;
        MigrationService = null!;
      }

      disposed = true;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void OnMigrationsStarted(object? sender, MigrationsStartedEventArgs eventArgs)
    {
      MigrationCount = eventArgs.PendingMigrationCount;
      AllMigrationsProgress?.Report(string.Format(Strings.DatabaseMigrationProgress, MigrationCount));
    }

    private void OnMigrationBegan(object? sender, MigrationBeganEventArgs eventArgs)
    {
      SingleMigrationProgress?.Report(string.Empty);
      // MigrationOrder is zero-based, so the first of 5 migrations shows as 1/5.
      AllMigrationsProgress?.Report(string.Format(Strings.DatabaseMigrationProgress, $"{eventArgs.MigrationOrder + 1}/{MigrationCount}"));
    }

    private void OnMigrationProgressChanged(object? sender, MigrationProgressChangedEventArgs eventArgs)
    {
      // Progress is multiplied by 100 and printed with no decimals: 0.37 shows as "37 %".
      SingleMigrationProgress?.Report($"{eventArgs.Progress * 100:N0} %");
    }
  }
}
