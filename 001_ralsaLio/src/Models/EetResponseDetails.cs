/*
 * Groups an optional error with a list of warnings. The parameterless and error-only constructors
 * start with an empty warning list. The two constructors that take a list store it as given, so
 * passing null leaves Warnings null.
 */
using System.Collections.Generic;

namespace ralsaLio.Models
{
    public class EetResponseDetails
    {
        public EetResponseDetail Error { get; set; }
        
        public List<EetResponseDetail> Warnings { get; set; }

        public EetResponseDetails()
        {
            Warnings = new List<EetResponseDetail>();
        }

        public EetResponseDetails(EetResponseDetail error) : this()
        {
            Error = error;
        }
        
        public EetResponseDetails(List<EetResponseDetail> warnings)
        {
            Warnings = warnings;
        }
        
        public EetResponseDetails(EetResponseDetail error, List<EetResponseDetail> warnings)
        {
            Error = error;
            Warnings = warnings;
        }
    }
}
