/*
 * Signals that a matching company unit already exists, and carries that unit so a caller can offer
 * to open it.
 */
using System;
using ralsaLio.Models.GlobalDatabase.Tables;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    public class DuplicateCompanyUnitException : Exception
    {
        public CompanyUnit DuplicateCompanyUnit { get; }

        public DuplicateCompanyUnitException(CompanyUnit duplicateCompanyUnit)
        {
            DuplicateCompanyUnit = duplicateCompanyUnit;
        }
    }
}
