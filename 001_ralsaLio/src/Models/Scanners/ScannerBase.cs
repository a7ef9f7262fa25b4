/*
 * Self-typed base for scanner settings. Equals returns false for null and true for the same
 * instance; in every other case it defers to the subclass's ScannerEquals.
 */
using System;
using ralsaLio.Constants;

namespace ralsaLio.Models.Scanners
{
    public abstract class ScannerBase<TScanner> : EntityWithPropertyChangedNotification, IScanner, IEquatable<TScanner> where TScanner : IScanner
    {
        public abstract ScannerTypeEnum Type { get; }
        protected abstract bool ScannerEquals(TScanner other);
        public bool Equals(TScanner other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return ScannerEquals(other);
        }
    }
}
