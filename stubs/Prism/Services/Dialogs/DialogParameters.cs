// Stand-in for Prism.Forms' DialogParameters.
using Prism.Common;

namespace Prism.Services.Dialogs
{
    public class DialogParameters : ParametersBase, IDialogParameters
    {
    }
}
