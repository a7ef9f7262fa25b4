/*
 * Runs an async delegate while a control id is published in ControlId, and resets it to null once
 * the delegate finishes or throws. Registered as a singleton, so every caller shares the one
 * property, and overlapping calls overwrite each other's value.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class ControlIdService : IControlIdService
    {
        public string ControlId { get; private set; }

        public async Task<TResult> ExecuteWithAssociatedControlId<TResult>(Func<Task<TResult>> func, string controlId)
        {
            this.ControlId = controlId;

            try
            {
                return await func.Invoke();
            }
            finally
            {
                // The finally block clears the id on success, exception or cancellation alike.
                ControlId = null;
            }
        }

        public async Task ExecuteWithAssociatedControlId(Func<Task> func, string controlId)
        {
            ControlId = controlId;

            try
            {
                await func.Invoke();
            }
            finally
            {
                ControlId = null;
            }
        }
    }
}
