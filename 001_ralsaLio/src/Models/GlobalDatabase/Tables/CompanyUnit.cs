/*
 * Global database record for one connection: company id and key, user id, sync server address and
 * port, names, database file, sync type, last sync time and whether it is in use. Stored
 * properties raise change notifications only when the value differs, and setters that feed
 * computed text also notify that text. Computed properties are marked Ignore so sqlite-net keeps
 * them out of the table. Two of them get their values from services resolved through
 * ContainerProvider.
 */
using AutoMapper;
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Resources;
using SQLite;
using System;

namespace ralsaLio.Models.GlobalDatabase.Tables
{
    /// <summary>
    /// AutoMap with its own type registers an AutoMapper map from CompanyUnit to CompanyUnit, so
    /// instances can be copied field by field.
    /// </summary>
    [AutoMap(typeof(CompanyUnit))]
    [Table("CompanyUnit")]
    [GlobalDatabase]
    public class CompanyUnit : EntityBase
    {
        private Guid companyId;
        private Guid? companyKey;
        private Guid? mphUserId;
        private string mphUserName;
        private string mServerAddress;
        private int? mServerPort;
        private string name;
        private string cashBoxName;
        private string dbFileName;
        private SyncTypeEnum syncType;
        private DateTimeOffset lastSyncTime;
        private bool isActive;

        /// <summary>
        /// Uloziste pripojeni
        /// </summary>
        public Guid CompanyId
        {
            get { return companyId; }
            set
            {
                // The equality check keeps repeated assignments from raising PropertyChanged.
                // Every stored setter below follows the same pattern.
                if (companyId != value)
                {
                    companyId = value;
                    OnPropertyChanged("CompanyId");
                }
            }
        }

        /// <summary>
        /// Klic ulozniste pripojeni, pokud je soucasti nejaka komunity
        /// </summary>
        public Guid? CompanyKey
        {
            get { return companyKey; }
            set
            {
                if (companyKey != value)
                {
                    companyKey = value;
                    OnPropertyChanged("CompanyKey");
                }
            }
        }

        /// <summary>
        /// Id uzivatele pripojeni pro mPohoda
        /// </summary>
        public Guid? MphUserId
        {
            get { return mphUserId; }
            set
            {
                if (mphUserId != value)
                {
                    mphUserId = value;
                    OnPropertyChanged("MphUserId");
                }
            }
        }

        /// <summary>
        /// Jmeno uzivatele pripojeni pro mPohoda
        /// </summary>
        [Ignore]
        public string MphUserName
        {
            get
            {
                // The name is loaded lazily: the repository is queried only while no name is
                // cached and MphUserId has a value. A null result leaves the cache empty, so the
                // lookup runs again on the next read. Once found, the name is kept for this
                // instance, and the MphUserId setter does not clear it.
                if (mphUserName is null)
                {
                    if (MphUserId != null)
                    {
                        mphUserName = ContainerProvider.Resolve<MphUserRepository>().Get(MphUserId.Value)?.UserName;
                    }
                }
                return mphUserName;
            }
        }

        /// <summary>
        /// Adresa serveru pro mPohoda synchronizaci
        /// </summary>
        public string MServerAddress
        {
            get { return mServerAddress; }
            set
            {
                if (mServerAddress != value)
                {
                    mServerAddress = value;
                    OnPropertyChanged("MServerAddress");
                }
            }
        }

        /// <summary>
        /// Port serveru pro pripojeni do mPohoda
        /// </summary>
        public int? MServerPort
        {
            get { return mServerPort; }
            set
            {
                if (mServerPort != value)
                {
                    mServerPort = value;
                    OnPropertyChanged("MServerPort");
                }
            }
        }

        /// <summary>
        /// Nazev komunity, u mPohoda je "System name"
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                    // NameAndCashBoxName is computed from Name and CashBoxName, so both setters
                    // also notify it.
                    OnPropertyChanged("NameAndCashBoxName");
                }
            }
        }

        /// <summary>
        /// Nazev pokladny ulozeni
        /// </summary>
        [MaxLength(6)]
        public string CashBoxName
        {
            get { return cashBoxName; }
            set
            {
                if (cashBoxName != value)
                {
                    cashBoxName = value;
                    OnPropertyChanged("CashBoxName");
                    OnPropertyChanged("NameAndCashBoxName");
                }
            }
        }

        /// <summary>
        /// Jmeno komunity s pokladnou pro pouziti v souboru (seskladleno bez diakritiky)
        /// </summary>
        [Ignore]
        public string NameAndCashBoxName
        {
            get
            {
                // The service is resolved on every read and nothing is cached, so each read
                // reflects the current Name and CashBoxName.
                var companyUnitNameService = ContainerProvider.Resolve<ICompanyUnitNameService>();
                return companyUnitNameService.GetNameAndCashBoxName(Name, CashBoxName);
            }
        }

        /// <summary>
        /// Poradove cislo s duplicitnim nazvem
        /// </summary>
        [Ignore]
        public int? NameIndex { get; set; }

        /// <summary>
        /// Adds the user name and the duplicate index in brackets when they are present. For
        /// example, NameAndCashBoxName "Shop_A", user "user1" and NameIndex 2 give "Shop_A (user1)
        /// (2)". With neither, the result is NameAndCashBoxName alone.
        /// </summary>
        [Ignore]
        public string PickerName
        {
            get
            {
                // Reading this can trigger the MphUserName repository lookup and the name service
                // resolution.
                return NameAndCashBoxName +
                    (MphUserName is null ? string.Empty : $" ({MphUserName})") + 
                    (NameIndex != null ? string.Format(" ({0})", NameIndex.Value) : string.Empty);
            }
        }

        /// <summary>
        /// Soubor ulozene databaze
        /// </summary>
        public string DbFileName
        {
            get { return dbFileName; }
            set
            {
                if (dbFileName != value)
                {
                    dbFileName = value;
                    OnPropertyChanged("DbFileName");
                }
            }
        }

        /// <summary>
        /// Typ komunikace s historickou databazi
        /// </summary>
        public SyncTypeEnum SyncType
        {
            get { return syncType; }
            set
            {
                if (syncType != value)
                {
                    syncType = value;
                    OnPropertyChanged("SyncType");
                }
            }
        }

        /// <summary>
        /// Cas posledni synchronizace (v databazi je v UTC)
        /// </summary>
        public DateTimeOffset LastSyncTime
        {
            get { return lastSyncTime; }
            set
            {
                // The value passes through GetLocalTimeFromUtcDatabaseTime before the comparison,
                // so the change check runs on the converted value. LastSyncTimeText is notified
                // with it because its text comes from this value.
                var localValue = GetLocalTimeFromUtcDatabaseTime(value);
                if (lastSyncTime != localValue)
                {
                    lastSyncTime = localValue;
                    OnPropertyChanged("LastSyncTime");
                    OnPropertyChanged("LastSyncTimeText");
                }
            }
        }

        /// <summary>
        /// Text s casem posledni synchronizace
        /// </summary>
        [Ignore]
        public string LastSyncTimeText
        {
            get
            {
                // Day and month are not zero padded and the hour uses the 24-hour clock, so 9:05
                // in the evening shows as 21:05 after the localized Synchronized2 label.
                return string.Format("{0} {1:d. M. yyyy H:mm}", Strings.Synchronized2, LastSyncTime);
            }
        }

        /// <summary>
        /// Jestli je pripojeni v pouziti
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }
    }
}
