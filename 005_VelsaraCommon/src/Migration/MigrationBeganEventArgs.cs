using System;

namespace Velsara.Common.Migration
{
    public class MigrationBeganEventArgs : EventArgs
    {
        public MigrationBeganEventArgs(int migrationOrder)
        {
            MigrationOrder = migrationOrder;
        }

        /// <summary>
        /// Zero-based position of the migration among the pending ones.
        /// </summary>
        public int MigrationOrder { get; }
    }
}
