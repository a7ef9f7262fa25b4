/*
 * Keeps two shared static flags: whether administration is password-protected, and whether the
 * current user is logged in as administrator. An event is published through EventSystem only when
 * a flag actually changes. SetExistsAdmin reads the protection flag from settings. TryLogInAdmin
 * prompts for a password and compares its salted hash with the stored value, and TryLogOutAdmin
 * asks for confirmation before logging out. Turning protection off also ends any administrator
 * login.
 */
using System;
using static System.Convert;
using System.Threading.Tasks;
using ralsaLio.Events;
using ralsaLio.Resources;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public static class UserProvider
    {
        #region private variables

        /// <summary>
        /// This suffix is appended to the entered password before hashing, so the stored
        /// AdministrationPass matches only if it was produced with the same suffix.
        /// </summary>
        private const string PasswordSalt = "PQMgzLguzwMipslC";
        private static bool isAdmin;
        private static bool existsAdmin;

        #endregion

        #region public properties

        public static bool IsAdmin
        {
            get => isAdmin;
            private set
            {
                // Assigning the value it already holds returns early, so subscribers get one event
                // for each real change.
                if (isAdmin == value)
                {
                    return;
                }

                isAdmin = value;
                EventSystem.Publish<UserIsAdminChangedEvent>();
            }
        }

        public static bool ExistsAdmin
        {
            get => existsAdmin;
            private set
            {
                if (existsAdmin == value)
                {
                    return;
                }

                existsAdmin = value;
                EventSystem.Publish<AdminExistsChangedEvent>();

                // Removing protection also ends the administrator session, so
                // UserIsAdminChangedEvent is published after AdminExistsChangedEvent.
                if (!existsAdmin)
                {
                    IsAdmin = false;
                }
            }
        }

        #endregion

        #region public methods

        public static void SetExistsAdmin(Models.Settings settings)
        {
            // Null settings, or a null flag, count as unprotected.
            ExistsAdmin = settings?.AdministrationSecured ?? false;
        }

        public static async Task TryLogInAdmin()
        {
            // The loop repeats only after a wrong password. Cancelling the dialog leaves success
            // false, which ends the loop without any state change.
            var firstRun = true;
            var warning = string.Empty;
            bool showAgain;
            do
            {
                showAgain = false;

                // Retries report the failure. On Android and UWP the message appears as warning
                // text inside the next password dialog. Other platforms keep the warning empty and
                // show a separate dialog first.
                if (!firstRun)
                {
                    if (Device.RuntimePlatform.In("Android", "UWP"))
                    {
                        warning = Strings.InvalidPassword2;
                    }
                    else
                    {
                        await DependencyService.Get<IDialogService>().ShowDialogAsync(
                            Strings.SettingsSecurity,
                            Strings.InvalidPassword,
                            Strings.Ok,
                            null);
                    }
                }

                var (success, pass) = await DependencyService.Get<IDialogService>().ShowPasswordDialog(
                                          Strings.SettingsSecurity,
                                          Strings.EnterAdminPass,
                                          warning,
                                          Strings.Ok,
                                          Strings.Cancel);

                if (success)
                {
                    // The password plus salt is hashed, Base64-encoded, and compared as a plain
                    // string with the value in CompanyCacheProvider.Settings.
                    var hashedPass = ToBase64String(
                        DependencyService.Get<IHashService>().ComputeSha512Hash(pass + PasswordSalt));
                    if (CompanyCacheProvider.Settings.AdministrationPass != hashedPass)
                    {
                        showAgain = true;
                    }
                    else
                    {
                        LogInAdmin();
                    }
                }

                firstRun = false;
            } while (showAgain);
        }

        public static async Task TryLogOutAdmin()
        {
            // LogOutAdmin runs only if the confirmation dialog returns true.
            if (await DependencyService.Get<IDialogService>().ShowDialogAsync(
                    Strings.SettingsSecurity,
                    Strings.LogOutAdminQ,
                    Strings.Ok,
                    Strings.Cancel))
            {
                LogOutAdmin();
            }
        }

        public static void LogInAdmin()
        {
            IsAdmin = true;
        }

        public static void LogOutAdmin()
        {
            IsAdmin = false;
        }

        #endregion
    }
}
