/*
 * Acts as a shared on/off gate for company unit duplicate checks. While the checker is started,
 * the check runs the supplied lookup and throws DuplicateCompanyUnitException holding the unit it
 * finds. While it is stopped, the lookup is never run. The flag belongs to the instance, and the
 * class is marked for singleton registration.
 */
using System;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.MultiUnitSupport.Duplication
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal abstract class CompanyUnitDuplicationCheckerBase : ICompanyUnitDuplicationChecker
    {
        private bool IsCheckerActive { get; set; }

        public void StartChecking()
        {
            IsCheckerActive = true;            
        }

        public void StopChecking()
        {
            IsCheckerActive = false;
        }
        
        protected void ThrowIfExistsCompanyUnitDuplication(Func<CompanyUnit> getDuplicateCompanyUnit)
        {
            if (!IsCheckerActive)
            {
                return;
            }

            var duplicateCompanyUnit = getDuplicateCompanyUnit();
            if (duplicateCompanyUnit != null)
            {
                throw new DuplicateCompanyUnitException(duplicateCompanyUnit);
            }
        }
    }
}
