/*
 * Tests the Notifications tab after sign-in, once the sync popups have closed. It checks
 * newest-first paging in blocks of fifty, driven by the cell-appearing event of the last row. It
 * also checks the empty view, the row layouts and which taps open a contact. OpenTab selects the
 * second tab, and Loaded waits until its model has a given row count.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;
using ZENRERO.Pages;
using ZENRERO.ViewModels;

namespace ZENRERO.Tests
{
    public class NotificationsTabTests
    {
        /// <summary>Signs in, waits for the sync to end and shows the Notifications tab; gives its page.</summary>
        static NotificationsTabPage OpenTab(AppWorld world)
        {
            world.SignIn();
            // Waits for the popup stack to empty, which ends the sync after sign-in.
            world.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any());
            return world.Run(() =>
            {
                var tabs = (TabbedPage)world.App.MainPage;
                // The second child of the tabbed page is the notifications tab, wrapped in a
                // navigation page.
                tabs.CurrentPage = tabs.Children[1];
                return (NotificationsTabPage)((NavigationPage)tabs.CurrentPage).CurrentPage;
            });
        }

        static NotificationsTabPageModel Loaded(AppWorld world, NotificationsTabPage page, int count) =>
            world.Until(() => page.BindingContext is NotificationsTabPageModel model && !model.IsLoading && model.Notifications?.Count == count ? model : null);

        [Fact]
        public void NotificationsLoadNewestFirstByPagesOfFiftyAndTheLastRowOfAFullPageLoadsTheNext()
        {
            using var world = new AppWorld();
            // Deletes the stored notifications so only the rows written here exist.
            File.Delete(Path.Combine(world.DataFolder, "Notification.json"));
            var start = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Sixty rows, one hour apart, so n59 is the newest and n00 the oldest.
            world.Write("Notification", Enumerable.Range(0, 60).Select(i => (object)new { id = $"n{i:00}", userId = "u1", kind = "checkin", content = $"N{i}", createdAt = start.AddHours(i) }).ToArray());
            // Three newer rows for u2 that never show in the list.
            world.Write("Notification", Enumerable.Range(0, 3).Select(i => (object)new { id = $"o{i}", userId = "u2", kind = "checkin", content = "autre", createdAt = start.AddDays(10) }).ToArray());
            var page = OpenTab(world);
            var list = page.FindByName<ListView>("list");

            var model = Loaded(world, page, 50);
            Assert.True(model.IsLoadMore);
            // The first page is n59 down to n10, fifty rows newest first, and a next page remains.
            Assert.Equal(Enumerable.Range(10, 50).Reverse().Select(i => $"n{i:00}"), model.Notifications.Select(n => n.Notification.Id));

            // A row that is not the last one loads nothing; the last one of a full page loads the next page.
            world.Run(() => list.SendCellAppearing(list.TemplatedItems[10]));
            world.Run(() => list.SendCellAppearing(list.TemplatedItems[49]));
            model = Loaded(world, page, 60);
            Assert.False(model.IsLoadMore);
            Assert.Equal(Enumerable.Range(0, 60).Reverse().Select(i => $"n{i:00}"), model.Notifications.Select(n => n.Notification.Id));

            // Shown again, the tab starts again from the first page.
            world.Run(() => { var tabs = (TabbedPage)world.App.MainPage; tabs.CurrentPage = tabs.Children[0]; tabs.CurrentPage = tabs.Children[1]; });
            Loaded(world, page, 50);
        }

        [Fact]
        public void NoNotificationShowsTheEmptyView()
        {
            using var world = new AppWorld();
            File.Delete(Path.Combine(world.DataFolder, "Notification.json"));
            var page = OpenTab(world);
            world.Until(() => ((NotificationsTabPageModel)page.BindingContext).IsEmpty);
            // With no notifications the list is hidden, leaving the empty view.
            Assert.False(world.Run(() => page.FindByName<ListView>("list").IsVisible));
        }

        [Fact]
        public void RowsShowTheTagLayoutButForImportAndATapOnAContactNotificationOpensItsContact()
        {
            using var world = new AppWorld();
            // Refers to a contact id that is not stored, for the tap test below.
            world.Write("Notification", new { id = "nt6", userId = "u1", content = "Contact supprimé", kind = "contact", referenceKind = "contact", referenceId = "absent", createdAt = "2026-11-01T01:00:00Z" });
            var page = OpenTab(world);
            // The stored notifications plus the one written make five rows.
            var model = Loaded(world, page, 5);
            var list = page.FindByName<ListView>("list");
            for (int i = 0; i < model.Notifications.Count; i++)
            {
                var grid = world.Run(() => (Grid)((ViewCell)list.TemplatedItems[i]).View);
                // Children: tag, text and date beside it, then text and date across the row.
                var tagged = model.Notifications[i].Notification.Kind != "import";
                // A tagged row shows its first three children and hides the last two; an import
                // row does the reverse.
                Assert.Equal(new[] { tagged, tagged, tagged, !tagged, !tagged }, grid.Children.Select(c => c.IsVisible));
            }

            int Row(string id) => model.Notifications.ToList().FindIndex(n => n.Notification.Id == id);
            // Neither an import nor a contact that is no longer stored opens a page.
            world.Run(() => list.NotifyRowTapped(Row("nt4"), list.TemplatedItems[Row("nt4")]));
            world.Run(() => list.NotifyRowTapped(Row("nt6"), list.TemplatedItems[Row("nt6")]));
            // The taps on nt4 and nt6 left the notifications tab on top.
            Assert.Same(model, world.Top<NotificationsTabPageModel>());
            world.Run(() => list.NotifyRowTapped(Row("nt2"), list.TemplatedItems[Row("nt2")]));
            var detail = world.Until(() => world.Top<ContactListDetailPageModel>());
            // Tapping nt2 opens the contact it refers to, c06.
            Assert.Equal("c06", detail.Contact.Id);
        }
    }
}
