using System;

namespace ralsaLio.Database.Attributes
{
    /// <summary>
    /// Ancestor for all attributes, describing database which the annotated classes are related to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DatabaseAttributeBase : Attribute
    {
        /// <summary>
        /// Specific type of a database.
        /// </summary>
        public Type DatabaseType { get; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="databaseType">Has to implement IDatabase.</param>
        public DatabaseAttributeBase(Type databaseType)
        {
            if (!typeof(IDatabase).IsAssignableFrom(databaseType))
            {
                throw new ArgumentException($"{nameof(databaseType)} has to implement {nameof(IDatabase)}.");
            }

            DatabaseType = databaseType;
        }
    }
}
