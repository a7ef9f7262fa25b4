using System.Linq;

namespace ralsaLio.AppCenter.Params.Event
{
    /// <summary>
    /// Base class for events which encapsulate event name and it params
    /// </summary>
    public abstract class AppCenterEventParamsBase : AppCenterParamsBase
    {
        /// <summary>
        /// Event name
        /// </summary>
        public abstract AppCenterEvent AppCenterEvent { get; }

        /// <summary>
        /// Add summary param with values separator by ':' and list separator by ';' - summary:param:value;param1:value1
        /// </summary>
        protected void AddSummary()
        {
            // Must run after all other params are added, since it only joins the keys present at
            // that moment; e.g. Action=Add, Format=A4 gives "Action:Add;Format:A4". Calling it
            // twice throws on the duplicate key.
            this.Add("Summary", string.Join(";", this.Keys.Select(i => string.Join(":", i, this[i]))));
        }
    }
}
