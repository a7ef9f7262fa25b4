/*
 * Clears an instance and holds a settable list of child instances that can also be cleared.
 */
using System.Collections.Generic;

namespace ralsaLio.Utils
{
    public interface IClearInstance
    {
        void ClearInstance();

        List<IClearInstance> ChildClearInstances { get; set; }
    }
}
