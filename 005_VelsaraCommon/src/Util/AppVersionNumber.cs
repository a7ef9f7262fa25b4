using System;

namespace Velsara.Common.Util
{
    /// <summary> Version (X.X.X) and release number. </summary>
    public class AppVersionNumber : IEquatable<AppVersionNumber>, IComparable<AppVersionNumber>
    {
        /// <summary>
        /// Only Parse creates instances, so every instance has four non-negative parts.
        /// </summary>
        private AppVersionNumber(int major, int minor, int fix, int build)
        {
            if (major < 0
                || minor < 0
                || fix < 0
                || build < 0)
            {
                throw new ArgumentException("Number must not be nagative.");
            }

            Major = major;
            Minor = minor;
            Fix = fix;
            Build = build;
        }

        /// <summary> Parses the specified version. </summary>
        /// <param name="version">The version.</param>
        /// <param name="build">The build.</param>
        /// <returns>AppVersionNumber.</returns>
        public static AppVersionNumber Parse(string version, string build = null)
        {
            if (version == null)
                throw new Exception("Could not parse version.");

            string[] numbers = version.Split('.');

            if (numbers.Length != 3)
                throw new Exception("Invalid version format.");

            // int.TryParse accepts a leading sign and surrounding whitespace, so "-1.0.0" parses
            // here and then fails the non-negative check in the constructor.
            if (!int.TryParse(numbers[0], out var major))
                throw new Exception("Invalid major number format.");

            if (!int.TryParse(numbers[1], out var minor))
                throw new Exception("Invalid minor number format.");

            if (!int.TryParse(numbers[2], out var fix))
                throw new Exception("Invalid fix number format.");

            // A null build means 0. An empty build string fails TryParse and throws.
            int resultBuild = 0;
            if (build != null && !int.TryParse(build, out resultBuild))
                throw new Exception("Invalid build number format.");

            return new AppVersionNumber(major, minor, fix, resultBuild);
        }

        /// <summary> Gets the major number. </summary>
        /// <value> The major number. </value>
        public int Major { get; }

        /// <summary> Gets the minor number. </summary>
        /// <value> The minor number. </value>
        public int Minor { get; }

        /// <summary> Gets the fix number. </summary>
        /// <value> The fix number. </value>
        public int Fix { get; }

        /// <summary> Gets the build number. </summary>
        /// <value> The build number. </value>
        public int Build { get; }

        /// <inheritdoc />
        public int CompareTo(AppVersionNumber other)
        {
            // Any instance ranks above null. Parts are compared numerically from Major to Build,
            // so 1.10.0 is greater than 1.9.0.
            if (ReferenceEquals(this, other))
                return 0;
            if (other is null)
                return 1;

            var comparision = Major.CompareTo(other.Major);
            if (comparision != 0)
                return comparision;

            comparision = Minor.CompareTo(other.Minor);
            if (comparision != 0)
                return comparision;

            comparision = Fix.CompareTo(other.Fix);
            if (comparision != 0)
                return comparision;

            return Build.CompareTo(other.Build);
        }

        /// <inheritdoc />
        public bool Equals(AppVersionNumber other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Build takes part in equality, so "1.2.3 (0)" and "1.2.3 (5)" are different versions.
            return Major == other.Major
                   && Minor == other.Minor
                   && Fix == other.Fix
                   && Build == other.Build;
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The types must match exactly; a derived instance never equals a base one.
            if (other.GetType() != GetType())
                return false;

            return Equals((AppVersionNumber)other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // ToString covers all four parts, so equal versions always give equal hashes.
            return ToString().GetHashCode();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{Major}.{Minor}.{Fix} ({Build})";
        }

        /// <summary> Implements the operators. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is same as the value of <paramref name="v2" />; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(AppVersionNumber v1, AppVersionNumber v2)
        {
            // Two nulls are equal, and a null is never equal to an instance.
            if (v1 is null)
                return v2 is null;

            return v1.Equals(v2);
        }

        /// <summary> Implements the != (not equal) operator. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is different than the value of <paramref name="v2" />; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(AppVersionNumber v1, AppVersionNumber v2)
        {
            return !(v1 == v2);
        }

        /// <summary> Implements the &lt; (less than) operator. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is less than the value of <paramref name="v2" />; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator <(AppVersionNumber v1, AppVersionNumber v2)
        {
            // Unlike CompareTo, which ranks null lowest, the ordering operators throw on a null
            // operand.
            if (v1 == null || v2 == null)
                throw new ArgumentNullException();

            return v1.CompareTo(v2) < 0;
        }

        /// <summary> Implements the &lt;= (less than or equal) operator. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is less than or equal to the value of <paramref name="v2" />;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool operator <=(AppVersionNumber v1, AppVersionNumber v2)
        {
            if (v1 == null || v2 == null)
                throw new ArgumentNullException();

            return v1.CompareTo(v2) <= 0;
        }

        /// <summary> Implements the &gt; (greater than) operator. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is greater than the value of <paramref name="v2" />;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool operator >(AppVersionNumber v1, AppVersionNumber v2)
        {
            // Swapping the operands reuses the null check of < and <=.
            return v2 < v1;
        }

        /// <summary> Implements the &gt;= (greater than or equal) operator. </summary>
        /// <param name="v1"> The first version to compare. </param>
        /// <param name="v2"> The second version to compare. </param>
        /// <returns>
        /// <c>true</c> if the value of <paramref name="v1" />
        /// is greater than or equal to the value of <paramref name="v2" />;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool operator >=(AppVersionNumber v1, AppVersionNumber v2)
        {
            return v2 <= v1;
        }
    }
}
