/*
 * Signature of the event raised as each pending migration starts.
 */
namespace Velsara.Common.Migration
{
    public delegate void MigrationBeganHandler(object sender, MigrationBeganEventArgs eventArgs);
}
