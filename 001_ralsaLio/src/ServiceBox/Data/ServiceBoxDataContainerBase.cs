/*
 * Holds the fields of a message form sent to the service box and raises PropertyChanged when a
 * field's value changes. Initialize fills the subject from the subclass and clears the message.
 * When both a company and settings are given, it also fills user id, company name, address, email
 * and name. ServiceBoxXmlRequestBase later reads these fields to build the request body, and
 * subclasses add only a subject and any extra data.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Resources;

namespace ralsaLio.ServiceBox.Data
{
    public abstract class ServiceBoxDataContainerBase : INotifyPropertyChanged
    {
        #region Data members

        private string userId;
        private string email;
        private string name;
        private string companyName;
        private string address;
        private string subject;
        private string message;

        /// <summary>
        /// Every setter follows the same pattern. A value equal to the current one, by ordinal
        /// string comparison, returns early and raises no event, so bound views update only on a
        /// real change.
        /// </summary>
        public string UserId
        {
            get => userId;
            set
            {
                if (userId == value)
                    return;
                userId = value;
                OnPropertyChanged(nameof(UserId));
            }
        }

        public string Email
        {
            get => email;
            set
            {
                if (email == value)
                    return;
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string CompanyName
        {
            get => companyName;
            set
            {
                if (companyName == value)
                    return;
                companyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        public string Address
        {
            get => address;
            set
            {
                if (address == value)
                    return;
                address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public string Subject
        {
            get => subject;
            set
            {
                if (subject == value)
                    return;
                subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }

        public string Message
        {
            get => message;
            set
            {
                if (message == value)
                    return;
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        #endregion

        #region Methods

        protected abstract string GetSubject();

        /// <summary>
        /// Subject and Message are always reset. The remaining fields are set only when both
        /// arguments are non-null, so with a null company or null settings they keep their earlier
        /// values.
        /// </summary>
        public void Initialize(Company company, Settings settings)
        {
            Subject = GetSubject();
            Message = string.Empty;

            if (company != null &&
                settings != null)
            {
                UserId = company.CustomerId ?? string.Empty;
                CompanyName = company.CompanyNameWithAffix ?? string.Empty;
                // Interpolating null inserts nothing. Street "Main 1", zip "12345" and a null city
                // give "Main 1, 12345 ", and all three null give a comma and two spaces.
                Address = $"{company.StreetWithNumber}, {company.Zip} {company.City}";

                // With MPohoda sync and a signed-in user, the email and name come from that user,
                // not from the company record.
                if (settings.SyncType == SyncTypeEnum.MPohoda && MphUserProvider.CurrentUser != null)
                {
                    Email = MphUserProvider.CurrentUser.UserName;
                    Name = MphUserProvider.CurrentUser.FullName;
                }
                else
                {
                    Email = company.Email ?? string.Empty;
                    // Unlike the other fields, Name is assigned without a null fallback, so it may
                    // be null here.
                    Name = company.FullName;
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName fills the name only for calls
        /// that omit it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
