/*
 * Shows the current user's notifications as a paged list. Each time the view appears, LoadData
 * replaces the list with the first page from the notification store and sets IsLoadMore by
 * comparing the query's total count with the number of items received. LoadMoreCommand fetches the
 * next page starting at the number already shown and appends it to notificationSaveList, which
 * holds every raw notification loaded so far. It then rebuilds the displayed collection from that
 * list. SelectedItemCommand opens the contact detail page for notifications that refer to a
 * contact.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.DataModels;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    public class NotificationsTabPageModel : BaseViewModel
    {
        ObservableCollection<NotificationModel> notifications;

        public ObservableCollection<NotificationModel> Notifications
        {
            get { return notifications; }
            set
            {
                if (Equals(notifications, value))
                    return;
                notifications = value;
                RaisePropertyChanged("Notifications");
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        /// <summary>
        /// Reloads on every appearance, so coming back to the tab resets paging to the first page
        /// and drops the extra pages loaded before.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await LoadData();
        }

        public Command SelectedItemCommand
        {
            get
            {
                return new Command<NotificationModel>(async (obj) =>
                {
                    // Only contact notifications open a page, and only while the contact is
                    // stored. Other kinds are ignored.
                    if (obj.Notification.ReferenceKind == "contact")
                    {
                        var contact = await StoreManager.ContactStore.GetItemAsync(obj.Notification.ReferenceId);
                        if (contact != null)
                            await CoreMethods.PushPageModel<ContactListDetailPageModel>(contact);
                    }
                });
            }
        }

        /// <summary>
        /// Holds only the page fetched last, not the accumulated list.
        /// </summary>
        IEnumerable<Notification> notificationList;

        /// <summary>
        /// Accumulates every page fetched since the last LoadData. It is created only when the
        /// first page is non-empty, which is also the only case where IsLoadMore can become true
        /// and let LoadMoreCommand add to it.
        /// </summary>
        List<Notification> notificationSaveList;

        public async Task LoadData()
        {
            IsLoading = true;
            // Both are cleared before fetching, so the list shows nothing while loading, and no
            // next page is asked for until this one is known.
            notificationList = null;
            Notifications = null;
            IsLoadMore = false;
            notificationList = await StoreManager.NotificationStore.GetNotificationsByUserId(Settings.UserId);
            // TotalCount is the count of all matching notifications, not the page size. For
            // example, 45 in total with 20 returned means more can be loaded. A result without
            // one (null included) counts as no total.
            var numberTotalOfItems = (notificationList as IQueryResultEnumerable<Notification>)?.TotalCount;

            if (notificationList != null && notificationList.Any())
            {
                notificationSaveList = new List<Notification>(notificationList);
                var notificationModelList = new List<NotificationModel>();
                foreach (var notification in notificationList)
                {
                    notificationModelList.Add(new NotificationModel(notification));
                }

                // Convert.ToInt32 turns a missing total into 0, so no total means no further
                // pages. For example, no total with 20 items gives 0 - 20, and IsLoadMore is
                // false.
                if (Convert.ToInt32(numberTotalOfItems) - notificationList.Count() > 0)
                {
                    IsLoadMore = true;
                }
                else
                {
                    IsLoadMore = false;
                }

                Notifications = new ObservableCollection<NotificationModel>(notificationModelList);
            }
            // An empty first page leaves Notifications null from the clearing above, so IsEmpty
            // becomes true.
            IsEmpty = Notifications == null;
            IsLoading = false;
        }

        bool loadingMore = false;
        public Command LoadMoreCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // loadingMore drops taps that arrive while a fetch is still running, so the
                    // same offset is not requested twice at once.
                    if (!IsLoadMore || loadingMore)
                        return;
                    loadingMore = true;
                    // The offset is the number of items already shown. For example, after 20 items
                    // the next request starts at 20.
                    notificationList = await StoreManager.NotificationStore.GetNextNotificationsByUserId(Notifications.Count, Settings.UserId);
                    var numberTotalOfItems = (notificationList as IQueryResultEnumerable<Notification>)?.TotalCount;

                    // An empty next page leaves IsLoadMore as it was, so a later tap asks for the
                    // same offset again.
                    if (notificationList != null && notificationList.Any())
                    {
                        notificationSaveList.AddRange(notificationList);
                        var notificationModelList = new List<NotificationModel>();
                        // The whole accumulated list is wrapped again, so the collection is
                        // replaced as a whole rather than added to.
                        foreach (var notification in notificationSaveList)
                        {
                            notificationModelList.Add(new NotificationModel(notification));
                        }
                        Notifications = new ObservableCollection<NotificationModel>(notificationModelList);
                        // Compared against all items now shown. With a total of 45, showing 40
                        // keeps IsLoadMore true, and showing 45 makes it false.
                        if (Convert.ToInt32(numberTotalOfItems) - Notifications.Count() > 0)
                        {
                            IsLoadMore = true;
                        }
                        else
                        {
                            IsLoadMore = false;
                        }
                        IsEmpty = !Notifications.Any();
                    }
                    loadingMore = false;
                    IsLoading = false;
                });
            }
        }

        public NotificationsTabPageModel()
        {
        }
    }
}
