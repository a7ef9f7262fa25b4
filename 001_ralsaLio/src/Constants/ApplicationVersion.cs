namespace ralsaLio.Constants
{
    using System.Reflection;
    using ralsaLio.Properties;

    /// <summary>
    /// Class providing information about this applicetion build.
    /// </summary>
    public static class ApplicationVersion
    {
        private static ApplicationVersionEnum? version;

        /// <summary>
        /// Gets the <see cref="ApplicationVersionEnum"/> of this application.
        /// </summary>
        /// <returns><see cref="ApplicationVersionEnum"/> of this application.</returns>
        public static ApplicationVersionEnum GetVersion()
        {
            // The version is read from the assembly attribute once and then cached; later calls
            // reuse the stored value.
            if (!version.HasValue)
            {
                var versionAttribute = typeof(ApplicationVersion).GetTypeInfo().Assembly
                    .GetCustomAttribute<AssemblyApplicationVersionAttribute>();

                // If the assembly lacks the attribute, versionAttribute is null and this line
                // throws instead of caching.
                version = versionAttribute.Version;
            }

            return version.Value;
        }
    }
}
