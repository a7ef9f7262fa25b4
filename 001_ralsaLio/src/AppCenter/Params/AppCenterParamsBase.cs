using System.Collections.Generic;

namespace ralsaLio.AppCenter.Params
{
    /// <summary>
    /// Base class for params send to App Center
    /// </summary>
    public abstract class AppCenterParamsBase : Dictionary<string, string>
    {
    }
}
