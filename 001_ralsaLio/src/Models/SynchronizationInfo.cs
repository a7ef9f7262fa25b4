/*
 * Connection, device and license settings kept together as one entity. ServerAddress, CashBoxName,
 * IdentificationNumber, CustomerId, ServerUserName and ServerPassword raise a change notification
 * on every assignment. MphUserName and MphPassword notify only when the new value differs.
 * ServerPort, Key, the license fields, OverWriteDeviceId and NextSynchronizationNumber are plain
 * properties with no notification.
 */
using System;
using SQLite;

namespace ralsaLio.Models
{
    public class SynchronizationInfo : EntityBase
    {
        private string serverAddress;
        private string cashBoxName;
        private string identificationNumber;
        private string customerId;
        private string serverUserName;
        private string serverPassword;
        private string mphUserName;
        private string mphPassword;

        /// <summary>
        /// There is no equality check here, so assigning the same address still raises the
        /// notification.
        /// </summary>
        public string ServerAddress { 
            get => serverAddress;
            set {
                serverAddress = value;
                OnPropertyChanged(nameof(ServerAddress));
            } 
        }
        /// <summary>
        /// Plain auto-property; a changed port raises no notification, unlike ServerAddress.
        /// </summary>
        public int ServerPort { get; set; }
        public string CashBoxName { get => cashBoxName;      set { cashBoxName = value;      OnPropertyChanged(nameof(CashBoxName));} }
        public string IdentificationNumber { get => identificationNumber;      set { identificationNumber = value;         OnPropertyChanged(nameof(IdentificationNumber));} }
        public Guid? Key { get; set; }
        public string CustomerId { get => customerId; set { customerId = value;            OnPropertyChanged(nameof(CustomerId));} }
        public DateTimeOffset? LastLicenseCheck { get; set; }
        public DateTimeOffset? LicenseValidTo { get; set; }
        public string LicenseHash { get; set; }
        public string ServerUserName { get => serverUserName; set { serverUserName = value; OnPropertyChanged(nameof(ServerUserName)); } }
        public string ServerPassword { get => serverPassword; set { serverPassword = value; OnPropertyChanged(nameof(ServerPassword)); } }
        public string MphUserName { get => mphUserName;
            set
            {
                // Returns early on an equal value, so only real changes notify; MphPassword
                // applies the same check inline.
                if (mphUserName == value) return;
                mphUserName = value;
                OnPropertyChanged(nameof(MphUserName));
            }
                                
        }
        public string MphPassword { get => mphPassword; set { if (mphPassword != value) { mphPassword = value; OnPropertyChanged(nameof(MphPassword)); } } }
        public bool OverWriteDeviceId { get; set; }
        public int NextSynchronizationNumber { get; set; }
    }
}
