/*
 * Exposes the current control id and runs a delegate with a given control id associated, in
 * value-returning and Task-only forms.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IControlIdService
    {
        string ControlId { get; }

        Task<TResult> ExecuteWithAssociatedControlId<TResult>(Func<Task<TResult>> func, string controlId);

        Task ExecuteWithAssociatedControlId(Func<Task> func, string controlId);
    }
}
