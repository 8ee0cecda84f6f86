/*
 * Gives every page model lazily resolved shared services and the flags its page binds. Each setter
 * stores the value and raises PropertyChanged only when the value differs, so setting the same
 * value again sends no update. Initialize must have run before the first StoreManager or
 * ToastService read, since both are resolved by the interfaces it registers.
 */
using FreshMvvm;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Helpers;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Base of every page model: the loading, refresh and paging flags the pages bind, and the
    /// store manager and toast service resolved from FreshIOC.
    /// </summary>
    public class BaseViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Registers the shared services; App calls it before resolving the store manager.
        /// </summary>
        public static void Initialize()
        {
            FreshIOC.Container.Register<IStoreManagerGen, StoreManagerGen>();
            FreshIOC.Container.Register<IToastService, ToastService>();
        }

        IStoreManagerGen storeManager;
        /// <summary>
        /// Resolved on first use and kept in the field, so each page model holds one reference;
        /// read before Initialize, the container has no registration to resolve.
        /// </summary>
        protected IStoreManagerGen StoreManager => storeManager ?? (storeManager = FreshIOC.Container.Resolve<IStoreManagerGen>());

        IToastService toastService;
        protected IToastService ToastService => toastService ?? (toastService = FreshIOC.Container.Resolve<IToastService>());

        bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                // An equal value returns early, so no PropertyChanged is raised for it.
                if (isLoading == value)
                    return;
                isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        string loadingText;
        public string LoadingText
        {
            get => loadingText;
            set
            {
                // The static string.Equals is ordinal and case-sensitive and treats two nulls as
                // equal, so setting null twice raises nothing.
                if (string.Equals(loadingText, value))
                    return;
                loadingText = value;
                RaisePropertyChanged(nameof(LoadingText));
            }
        }

        bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value)
                    return;
                isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        bool isEmpty;
        public bool IsEmpty
        {
            get => isEmpty;
            set
            {
                if (isEmpty == value)
                    return;
                isEmpty = value;
                RaisePropertyChanged(nameof(IsEmpty));
            }
        }

        /// <summary>
        /// Gates paging: CompanyDetailPageModel clears it while a page loads and sets it again only
        /// while the total is larger than the count shown, e.g. 50 shown of 120 keeps it true.
        /// </summary>
        bool isLoadMore;
        public bool IsLoadMore
        {
            get => isLoadMore;
            set
            {
                if (isLoadMore == value)
                    return;
                isLoadMore = value;
                RaisePropertyChanged(nameof(IsLoadMore));
            }
        }

        string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value))
                    return;
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
    }
}
