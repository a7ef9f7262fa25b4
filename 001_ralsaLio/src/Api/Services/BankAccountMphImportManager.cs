/*
 * Rebuilds the local bank accounts from the server's full list on each import. The repository is
 * emptied after the base setup, and the whole list is fetched regardless of date, take and skip.
 * An empty deleted list is always returned. Each DTO is then mapped field by field into a
 * BankAccount, with an optional payment terminal conversion.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Converters;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
    public class BankAccountMphImportManager : MphImportManagerWithRepositoryBase<BankAccount, BankAccountDto, BankAccountRepository>
    {
        private IGeneralListApiService apiService;

        protected IGeneralListApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IGeneralListApiService>());
        protected override string ProgressMessage => Strings.SynchronizationOfBankAccounts;
        protected override AgendaType AgendaType => AgendaType.BankAccount;

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);
            // All local bank accounts are removed after the base setup and before any fetch
            // happens.
            Repository.DeleteAll();
        }

        protected override async Task<IEnumerable<BankAccountDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            // The date, take and skip arguments are ignored, and the full list is requested on
            // every call.
            IEnumerable<BankAccountDto> result = await ApiService.GetBankAccounts();
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            return result;
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            // No deletions are reported here, because removed accounts are already cleared by
            // DeleteAll in BeforeProcessImport.
            return Task.FromResult(Enumerable.Empty<Guid>());
        }

        protected override IEnumerable<BankAccount> ConvertToEntities(IEnumerable<BankAccountDto> importedEntitiesDto)
        {
            List<BankAccount> entities = new List<BankAccount>();
            foreach (var bankAccountDto in importedEntitiesDto)
            {
                // PhId is fixed at -1 for every imported account. The DTO's Name maps to
                // ShortName, while BankName maps to Name.
                var entity = new BankAccount
                {
                    Id = bankAccountDto.Guid,
                    PhId = -1,
                    AccountNumber = bankAccountDto.AccountNo,
                    BankCode = bankAccountDto.BankCode,
                    CancelledDate = bankAccountDto.CancelationDate,
                    Iban = bankAccountDto.IBAN,
                    Name = bankAccountDto.BankName,
                    ShortName = bankAccountDto.Name,
                    Swift = bankAccountDto.SWIFT,
                };

                // PaymentTerminal is set only when the DTO carries a terminal type. Otherwise the
                // entity keeps its default.
                if (bankAccountDto.PaymentTerminalType != null)
                {
                    var converter = new PaymentTerminalConverter();
                    entity.PaymentTerminal = converter.ConvertBack(bankAccountDto.PaymentTerminalType.Value);
                }

                entities.Add(entity);
            }
            return entities;
        }
    }
}
