/*
 * Holds the sign-in form's bound state. The Email and Password setters re-check IsButtonEnabled on
 * every edit. LoginCommand calls StoreManager.LoginAsync and shows an alert and stops on an
 * exception or a false result. Otherwise it hides the form, sets the sync phrase, awaits
 * SyncTables and then swaps Application.Current.MainPage for the tab page on the main thread.
 * SyncTables runs eighteen table syncs one after another and writes Progress as a 0–1 fraction and
 * ProgressString as a whole percentage after each. Every setter returns early on an unchanged
 * value, so a repeated value raises no PropertyChanged.
 */
using System;
using System.Threading.Tasks;
using ZENRERO.Helpers;
using ZENRERO.Resources;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Sign-in form. A successful sign-in hides the form, syncs every table while the progress
    /// shows, then replaces the main page with the tabs.
    /// </summary>
    public class LoginPageModel : BaseViewModel
    {
        string email;
        public string Email
        {
            get => email;
            set
            {
                // string.Equals on two nulls is true, so clearing an already empty field raises
                // nothing; any real change notifies and then re-runs the button check.
                if (string.Equals(email, value))
                    return;
                email = value;
                RaisePropertyChanged(nameof(Email));
                // Called after the Email notification so IsButtonEnabled follows every edit of
                // either field.
                UpdateIsButtonEnabled();
            }
        }

        string password;
        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value))
                    return;
                password = value;
                RaisePropertyChanged(nameof(Password));
                UpdateIsButtonEnabled();
            }
        }

        bool isButtonEnabled;
        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set
            {
                if (isButtonEnabled == value)
                    return;
                isButtonEnabled = value;
                RaisePropertyChanged(nameof(IsButtonEnabled));
            }
        }

        /// <summary>
        /// Starts true so the form shows until a successful sign-in sets it false; nothing here
        /// sets it back to true.
        /// </summary>
        bool isVisibleLogin = true;
        public bool IsVisibleLogin
        {
            get => isVisibleLogin;
            set
            {
                if (isVisibleLogin == value)
                    return;
                isVisibleLogin = value;
                RaisePropertyChanged(nameof(IsVisibleLogin));
            }
        }

        string phrase1;
        public string Phrase1
        {
            get => phrase1;
            set
            {
                if (string.Equals(phrase1, value))
                    return;
                phrase1 = value;
                RaisePropertyChanged(nameof(Phrase1));
            }
        }

        string progressString;
        public string ProgressString
        {
            get => progressString;
            set
            {
                if (string.Equals(progressString, value))
                    return;
                progressString = value;
                RaisePropertyChanged(nameof(ProgressString));
            }
        }

        double progress;
        public double Progress
        {
            get => progress;
            set
            {
                // Exact double comparison; each loop step in SyncTables writes a new fraction, so
                // one notification is raised per table.
                if (progress == value)
                    return;
                progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        void UpdateIsButtonEnabled()
        {
            // Only null and "" are rejected, so a field holding only spaces counts as filled.
            IsButtonEnabled = !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// The page moves the focus to the password field when it sees "FocusNext".
        /// </summary>
        public Command NextCommand => new Command(() => RaisePropertyChanged("FocusNext"));

        /// <summary>
        /// Opens the backend's forgotten-password page in the browser.
        /// </summary>
        public Command ForgotCommand => new Command(() => Device.OpenUri(new Uri(Settings.BackendUrl + "forgot-password")));

        /// <summary>
        /// Each read of the property builds a new Command instance around the same lambda.
        /// </summary>
        public Command LoginCommand => new Command(async () =>
        {
            // The keyboard's Go key runs this command too, so the button's condition is checked
            // here as well.
            if (!IsButtonEnabled)
                return;

            bool signedIn;
            try
            {
                // The bool separates rejected credentials (false) from a failed call (exception),
                // which get different alerts below.
                signedIn = await StoreManager.LoginAsync(Email, Password);
            }
            catch (Exception)
            {
                // The backend could not be reached or failed.
                await CoreMethods.DisplayAlert(AppResources.Error, AppResources.NotEntertainRequest, AppResources.Ok);
                // Nothing has been hidden or synced yet, so the form stays usable for another try.
                return;
            }

            if (!signedIn)
            {
                await CoreMethods.DisplayAlert(AppResources.Error, AppResources.LoginError, AppResources.Ok);
                return;
            }

            // Set before awaiting the sync so the form stays hidden for the whole sync.
            IsVisibleLogin = false;
            Phrase1 = AppResources.LoginSyncPhrase1;
            await SyncTables();

            Device.BeginInvokeOnMainThread(() =>
            {
                // Replacing MainPage drops the login page and its navigation stack;
                // BeginInvokeOnMainThread queues the swap on the UI thread.
                Application.Current.MainPage = TabNavigator.GenerateTabPage();
            });
        });

        /// <summary>
        /// Syncs the tables one at a time in App.Init's order, moving the progress after each.
        /// </summary>
        async Task SyncTables()
        {
            var store = StoreManager;
            // Thunks defer each call, so a store's sync only starts once the previous task has
            // completed; creating the Tasks directly would start them all at once.
            var syncs = new Func<Task>[]
            {
                () => store.AccountStore.SyncTableAsync(false),
                () => store.CheckinStore.SyncTableAsync(false),
                () => store.CheckinTypeStore.SyncTableAsync(false),
                () => store.CollectSourceStore.SyncTableAsync(false),
                () => store.ContactCustomFieldSourceEntryStore.SyncTableAsync(false),
                () => store.ContactCustomFieldSourceStore.SyncTableAsync(false),
                () => store.ContactCustomFieldStore.SyncTableAsync(false),
                () => store.ContactSequenceStore.SyncTableAsync(false),
                () => store.OpportunityStepStore.SyncTableAsync(false),
                () => store.OpportunityStore.SyncTableAsync(false),
                () => store.SalesTeamStore.SyncTableAsync(false),
                () => store.TagStore.SyncTableAsync(false),
                () => store.UserSalesTeamStore.SyncTableAsync(false),
                () => store.UserStore.SyncTableAsync(false),
                () => store.ContactStore.SyncTableAsync(false),
                () => store.CompanyStore.SyncTableAsync(false),
                () => store.NoteStore.SyncTableAsync(false),
                () => store.NotificationStore.SyncTableAsync(false)
            };

            // Reset before the first sync so a repeated sign-in starts again from zero.
            Progress = 0;
            ProgressString = "0 %";
            for (int i = 0; i < syncs.Length; i++)
            {
                await syncs[i]();
                // The cast avoids integer division: after the 5th of 18 syncs Progress is 5/18 ≈
                // 0.278, and after the last it is exactly 1.0.
                Progress = (double)(i + 1) / syncs.Length;
                // Truncated, not rounded: 0.278 × 100 = 27.8 gives "27 %"; the final step gives
                // "100 %".
                ProgressString = string.Format("{0} %", (int)(Progress * 100));
            }
        }
    }
}
