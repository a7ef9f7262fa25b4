// Stand-in for Xamarin.Essentials' MainThread: runs code on the UI thread through Xamarin.Forms'
// Device, directly when already there.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                return Device.InvokeOnMainThreadAsync(action);
            }

            action();
            return Task.CompletedTask;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(funcTask) : funcTask();
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(funcTask) : funcTask();
        }
    }
}
