/*
 * Looks up company-unit rows and switches their IsActive flag off in bulk through the base
 * repository's shared connection. Lookups return the first match or null, and
 * SetOtherCompanyUnitsAsInactive leaves only the given unit's row untouched, so a caller can mark
 * one unit active and then clear the flag on all the others.
 */
using ralsaLio.Models.GlobalDatabase.Tables;
using System;

namespace ralsaLio.Repositories.GlobalDatabase
{
    public class CompanyUnitRepository : GlobalDatabaseRepositoryBase<CompanyUnit>
    {
        public CompanyUnit Get(Guid? companyKey, string cashBoxName)
        {
            return GetQuery().FirstOrDefault(cu => cu.CompanyKey == companyKey
                                                   && cu.CashBoxName == cashBoxName);
        }

        public CompanyUnit Get(Guid companyId, Guid mphUserId)
        {
            return GetQuery().FirstOrDefault(cu => cu.CompanyId == companyId 
                                                   && cu.MphUserId == mphUserId);
        }
        
        public void SetAllCompanyUnitsAsInactive()
        {
            Connection.Execute("UPDATE CompanyUnit SET IsActive = 0;");
        }

        public void SetOtherCompanyUnitsAsInactive(CompanyUnit newActiveCompanyUnit)
        {
            // The Id is compared as text with NOT LIKE, so every row whose Id string differs from
            // the given unit's Id gets IsActive = 0.
            Connection.Execute($"UPDATE {nameof(CompanyUnit)} SET {nameof(CompanyUnit.IsActive)} = 0 WHERE {nameof(CompanyUnit.Id)} NOT LIKE '{newActiveCompanyUnit.Id}';");
        }
    }
}
