/*
 * Platform application hooks: closing, keyboard dismissal, the print activity type, soft input
 * resize or pan modes, and opening the store.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    public interface IApplicationService
    {
        void Close();
        void DismissKeyboard();
        Type GetPrintActivityType();
        void SetSoftInputModeResize();
        void SetSoftInputModePan();
        Task OpenStore();
    }
}
