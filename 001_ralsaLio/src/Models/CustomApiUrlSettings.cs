/*
 * Bindable settings pair built on Prism's BindableBase: whether a custom API URL is used, and that
 * URL.
 */
using Prism.Mvvm;

namespace ralsaLio.Models
{
    public class CustomApiUrlSettings : BindableBase
    {
        private bool isCustomApiUrlUsed;

        public bool IsCustomApiUrlUsed
        {
            get => isCustomApiUrlUsed;
            set
            {
                // Returning early on an equal value keeps RaisePropertyChanged for real changes
                // only; the URL setter does the same.
                if (isCustomApiUrlUsed == value)
                    return;

                isCustomApiUrlUsed = value;
                RaisePropertyChanged(nameof(IsCustomApiUrlUsed));
            }
        }

        private string customApiUrl;

        public string CustomApiUrl
        {
            get => customApiUrl;
            set
            {
                if (customApiUrl == value)
                    return;

                customApiUrl = value;
                RaisePropertyChanged(nameof(CustomApiUrl));
            }
        }
    }
}
