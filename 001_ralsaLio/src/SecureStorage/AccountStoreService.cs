/*
 * Wraps a Xamarin.Auth AccountStore so that callers can save, delete and find CompanyAccount
 * objects. Entries are filed under a service identifier that is chosen by application version. The
 * store and the identifier are both created lazily on first use and then kept for the life of this
 * singleton. The parameterless lookup searches only under that identifier, while the string
 * overload can search any other service name.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Xamarin.Auth;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ralsaLio.SecureStorage
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class AccountStoreService : IAccountStoreService
    {
        private AccountStore accountStore;
        private string serviceIdentifier;

        /// <summary>
        /// Created on first access and then reused, so every later call shares one store instance.
        /// </summary>
        private AccountStore AccountStore => accountStore ?? (accountStore = GetAccountStore());
        /// <summary>
        /// Resolved once. If GetServiceIdentifier throws, the field stays null, so each later
        /// access tries again and throws again.
        /// </summary>
        private string ServiceIdentifier => serviceIdentifier ?? (serviceIdentifier = GetServiceIdentifier());


        public Task SaveAsync(CompanyAccount companyAccount)
        {
            return AccountStore.SaveAsync(companyAccount.Account, ServiceIdentifier);
        }

        public Task DeleteAsync(CompanyAccount companyAccount)
        {
            return AccountStore.DeleteAsync(companyAccount.Account, ServiceIdentifier);
        }


        public Task<List<CompanyAccount>> FindAccountsForServiceAsync()
        {
            return FindAccountsForServiceAsync(ServiceIdentifier);
        }

        public async Task<List<CompanyAccount>> FindAccountsForServiceAsync(string serviceId)
        {
            var accounts = await AccountStore.FindAccountsForServiceAsync(serviceId);
            // Each stored Account is wrapped in a CompanyAccount, whose constructor parses the
            // username as a GUID. One entry whose username is not in that format makes the whole
            // lookup throw.
            return accounts.Select(account => new CompanyAccount(account)).ToList();
        }


        /// <summary>
        /// Virtual, so a subclass can return a different store.
        /// </summary>
        protected virtual AccountStore GetAccountStore()
        {
            return AccountStore.Create();
        }

        private string GetServiceIdentifier()
        {
            // Any version other than Dev, Beta or Store throws, and no identifier is cached.
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev:
                    return "6442665EE2E3";

                case ApplicationVersionEnum.Beta:
                    return "D0D7775D94AE";

                case ApplicationVersionEnum.Store:
                    return "3A5E4CA1DFA0";

                default:
                    throw new ApplicationVersionEnumValueNotImplementedException();
            }
        }
    }
}
