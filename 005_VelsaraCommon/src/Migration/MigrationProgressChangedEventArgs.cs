/*
 * Carries a migration's progress, which the service forwards unchanged to its
 * MigrationProgressChanged subscribers.
 */
using System;

namespace Velsara.Common.Migration
{
    public class MigrationProgressChangedEventArgs : EventArgs
    {
        public MigrationProgressChangedEventArgs(decimal progress)
        {
            Progress = progress;
        }

        /// <summary>
        /// From 0 to 1.
        /// </summary>
        public decimal Progress { get; }
    }
}
