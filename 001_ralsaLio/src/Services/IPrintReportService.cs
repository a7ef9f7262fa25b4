/*
 * Internal contract exposing a printable, its busy message, a paragon print preview string and
 * asynchronous data loading.
 */
using ralsaLio.Models;
using ralsaLio.ViewModels;
using Prism.Navigation;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Services
{
    internal interface IPrintReportService
    {
        IPrintable Printable { get; }

        string PrintBusyMessage { get; }

        string ShowParagonPrintPreview();

        Task LoadData();
    }
}
