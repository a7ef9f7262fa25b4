/*
 * Send-message form: instruction text, a data container, e-mail validity and colour, a link
 * command provider and a send command; IsEmailValid is settable, error visibility read-only.
 */
using ralsaLio.Models;
using ralsaLio.ServiceBox.Data;
using ralsaLio.ViewModels.Helpers;
using Prism.Commands;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SendMessage
{
    public interface ISendMessageViewModel
    {
        string FormInstruction { get; }
        ServiceBoxDataContainerBase DataContainer { get; }
        bool IsEmailValid { get; set; }
        bool IsEmailValidationErrorVisible { get; }
        Color EmailColor { get; }
        ILinkCommandProvider LinkCommandProvider { get; }
        DelegateCommand SendDataCommand { get; }
    }
}
