/*
 * Global database row for a user with a login name and a full name. Both setters raise
 * PropertyChanged only when the assigned string differs by ordinal comparison.
 */
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models.GlobalDatabase.Tables
{
    [Table("MphUser")]
    [GlobalDatabase]
    public class MphUser : EntityBase
    {
        private string userName;
        private string fullName;

        /// <summary>
        /// Prihlasovaci jmeno uzivatele
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                // The comparison is by value, so assigning an equal string from another source
                // does not notify, while a change from null to empty does.
                if (userName != value)
                {
                    userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Cele jmeno uzivatele
        /// </summary>
        public string FullName
        {
            get { return fullName; }
            set
            {
                if (fullName != value)
                {
                    fullName = value;
                    OnPropertyChanged("FullName");
                }
            }
        }
    }
}
