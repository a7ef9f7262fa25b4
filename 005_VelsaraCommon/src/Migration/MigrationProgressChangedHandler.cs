/*
 * Signature shared by a migration's ProgressChanged event and the service's forwarding event.
 */
namespace Velsara.Common.Migration
{
    public delegate void MigrationProgressChangedHandler(object sender, MigrationProgressChangedEventArgs eventArgs);
}
