/*
 * Picks the first screen from the sign-in state and brings local data up to date. The constructor
 * resolves the store manager from the FreshMvvm container, starts Init without awaiting it, and
 * shows a loading page. Init initializes the store if needed and verifies the token. It then
 * switches MainPage, on the main thread, to a login navigation page when there is no current user,
 * or to the tab page followed by a table sync shown by a toast. Resuming the app verifies the
 * token again.
 */
using Xamarin.Forms;
using ZENRERO.Models.DataObjects;
using ZENRERO.DataStore.Implementation;
using ZENRERO.ViewModels;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Helpers;
using ZENRERO.Resources;
using FreshMvvm;
using ZENRERO.DataStore.Abstraction;
using Xamarin.Essentials;

namespace ZENRERO
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so that Init and OnResume share it; the `as` cast leaves it null when the
        /// resolved object is not a StoreManagerGen.
        /// </summary>
        public static StoreManagerGen storeManager;

        IToastService toastService;
        protected IToastService ToastService
        {
            get => toastService;
            set
            {
                // Assigning the same instance again raises no property change.
                if (Equals(toastService, value)) return;
                toastService = value;
                OnPropertyChanged();
            }
        }
        public App()
        {
            InitializeComponent();

            BaseViewModel.Initialize();

            storeManager = FreshIOC.Container.Resolve<IStoreManagerGen>() as StoreManagerGen;

            // Init is async void and not awaited, so the placeholder page below is set first, and
            // Init replaces it later.
            Init();

            // The page has no content and only carries IsLoading = true until Init swaps MainPage.
            MainPage = new ContentPage() { BindingContext = new BaseViewModel { IsLoading = true } };
        }

        async void Init()
        {
            if (null == storeManager) return;

            // Initialization runs only once; later calls skip straight to token verification.
            if (!storeManager.IsInitialized)
                await storeManager.InitializeAsync();

            await storeManager.VerifyTokenAsync();

            // The user is checked only after VerifyTokenAsync has finished.
            if (StoreManagerGen.MobileService.CurrentUser == null)
            {
                Device.BeginInvokeOnMainThread(() => {
                    MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>()) { BarTextColor = Color.Black };
                });
            }
            else
            {
                 Device.BeginInvokeOnMainThread(() => {
                     MainPage = TabNavigator.GenerateTabPage();
                 });

                // The toast is created before the sync so that SyncShow and HideLoading act on the
                // same instance.
                ToastService = new ToastService();

                 Device.BeginInvokeOnMainThread(() => {
                    ToastService.SyncShow(AppResources.AppSyncing);
                 });

                // Tables sync one after another in this fixed order; an exception in any call
                // stops the remaining syncs and skips HideLoading.
                await storeManager.AccountStore.SyncTableAsync(false);
                await storeManager.CheckinStore.SyncTableAsync(false);
                await storeManager.CheckinTypeStore.SyncTableAsync(false);
                await storeManager.CollectSourceStore.SyncTableAsync(false);
                await storeManager.ContactCustomFieldSourceEntryStore.SyncTableAsync(false);
                await storeManager.ContactCustomFieldSourceStore.SyncTableAsync(false);
                await storeManager.ContactCustomFieldStore.SyncTableAsync(false);
                await storeManager.ContactSequenceStore.SyncTableAsync(false);
                await storeManager.OpportunityStepStore.SyncTableAsync(false);
                await storeManager.OpportunityStore.SyncTableAsync(false);
                await storeManager.SalesTeamStore.SyncTableAsync(false);
                await storeManager.TagStore.SyncTableAsync(false);
                await storeManager.UserSalesTeamStore.SyncTableAsync(false);
                await storeManager.UserStore.SyncTableAsync(false);
                await storeManager.ContactStore.SyncTableAsync(false);
				await storeManager.CompanyStore.SyncTableAsync(false);
				await storeManager.NoteStore.SyncTableAsync(false);
                await storeManager.NotificationStore.SyncTableAsync(false);

                Device.BeginInvokeOnMainThread(() => {
                     ToastService.HideLoading();
                });
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override async void OnResume()
        {
            await storeManager.VerifyTokenAsync();
        }
    }
}
