/*
 * Signature of the event raised once before pending migrations run.
 */
namespace Velsara.Common.Migration
{
    public delegate void MigrationsStartedHandler(object sender, MigrationsStartedEventArgs eventArgs);
}
