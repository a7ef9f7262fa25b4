/*
 * Pairs a Xamarin.Auth Account with a company unit GUID that is kept as the account's username.
 * One constructor builds it from a loaded account and the other from a new GUID.
 */
using System;
using Xamarin.Auth;

namespace ralsaLio.SecureStorage
{
    public class CompanyAccount
    {
        public Account Account { get; }
        public Guid CompanyUnitId { get; }
        public string SerializedCompanyUnitId { get; }


        public CompanyAccount(Account account)
        {
            Account = account;

            SerializedCompanyUnitId = account.Username;
            CompanyUnitId = DeserializeCompanyUnitId(SerializedCompanyUnitId);
        }

        public CompanyAccount(Guid companyUnitId)
        {
            CompanyUnitId = companyUnitId;

            SerializedCompanyUnitId = SerializeCompanyUnitId(companyUnitId);
            Account = new Account(SerializedCompanyUnitId);
        }


        private string SerializeCompanyUnitId(Guid companyUnitId)
        {
            // For example, a GUID prints as "0f8fad5b-d9cb-469f-a165-70867728950e" and is stored
            // as "0F8FAD5B-D9CB-469F-A165-70867728950E".
            return companyUnitId.ToString().ToUpper();
        }

        private Guid DeserializeCompanyUnitId(string serializedCompanyUnitId)
        {
            // "D" demands the 36-character hyphenated form and throws FormatException otherwise.
            // Hex case does not matter, so the upper-cased form reads back.
            return Guid.ParseExact(serializedCompanyUnitId, "D");
        }
    }
}
