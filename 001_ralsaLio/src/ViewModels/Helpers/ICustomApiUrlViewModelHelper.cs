/*
 * Exposes custom API URL settings, their visibility and a command incrementing a counter toward
 * showing them.
 */
using ralsaLio.Models;
using Prism.Commands;
using Prism.Services;
namespace ralsaLio.ViewModels.Helpers
{
    public interface ICustomApiUrlViewModelHelper
    {
        CustomApiUrlSettings CustomApiUrlSettings { get; }

        bool IsCustomApiUrlSettingsVisible { get; }

        DelegateCommand IncrementCounterToShowCustomApiUrlSettingsCommand { get; }
    }
}
