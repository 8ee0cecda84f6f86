using System;
using System.Collections.Specialized;
using System.Linq;
using Host;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using ZENRERO.Controls;
using ZENRERO.DataModels;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Helpers.Template;
using ZENRERO.Models.DataObjects;
using ZENRERO.Pages;
using ZENRERO.ViewModels;

namespace ZENRERO.Tests
{
    public class ContactDetailTests
    {
        /// <summary>
        /// Three days ahead, in round-trip format. It is the reminder date, and also the done date
        /// of the done reminder and of the won opportunity.
        /// </summary>
        static readonly string Soon = DateTime.Today.AddDays(3).ToString("o");

        /// <summary>x1: a prospect of company co1 with three tags, a reminder, a done reminder, a note, an opportunity in progress and an ended one.</summary>
        static AppWorld World()
        {
            var world = new AppWorld();
            // x1 is a prospect of co1 with three tags out of id order (t3,t1,t2,). x2 has only
            // names, so every group of its detail is empty.
            world.Write("Contact", new { id = "x1", firstname = "Test", lastname = "Aubry", qualification = "prospect", allowCheckin = true,
                companyId = "co1", tags = "t3,t1,t2,", email = "t.aubry@exemple.fr", mobile = "06 11 22 33 44", phone = "04 78 00 00 00" },
                new { id = "x2", firstname = "Test", lastname = "Aubert" });
            // xr is an open reminder, shown under Actions. xd, a done reminder, and xn, a note,
            // both go under Activities with the newer insert date first, so xn comes before xd.
            world.Write("Note", new { id = "xr", content = "Rappeler", contactId = "x1", reminderAt = Soon },
                new { id = "xd", content = "Fait", contactId = "x1", reminderAt = Soon, doneAt = Soon, databaseInsertAt = "2026-11-01T00:00:00Z" },
                new { id = "xn", subject = "Visite", content = "Vu le gérant", contactId = "x1", databaseInsertAt = "2026-12-01T00:00:00Z" });
            // xo is in progress and listed under Opportunities. xw is won with a done date and is
            // left out of that group.
            world.Write("Opportunity", new { id = "xo", subject = "Four", state = "inProgress", opportunityStepId = "os2", contactId = "x1", contentHasRgpdData = true },
                new { id = "xw", subject = "Vitrine", state = "won", doneAt = Soon, contactId = "x1" });
            // The rows must be written before SignIn, which starts the backend on these files.
            return world.SignIn();
        }

        /// <summary>Taps the contact in the contacts list, as the list page does, and waits for the detail's lists.</summary>
        static ContactListDetailPageModel Open(AppWorld world, string id)
        {
            var list = world.Until(() => world.Top<ContactListTab2PageModel>());
            // Contacts can be null while it loads, and ?. keeps the wait polling.
            var contact = world.Until(() => list.Contacts?.FirstOrDefault(x => x.Id == id));
            world.Run(() => list.SelectedCommand.Execute(contact));
            var detail = world.Until(() => world.Top<ContactListDetailPageModel>());
            // The detail's lists are ready when DetailSource is set and IsLoading is false. The
            // tests index its groups right after.
            world.Until(() => detail.DetailSource != null && !detail.IsLoading);
            return detail;
        }

        /// <summary>
        /// Gives each row's model id, or the cell type name when the model is not a BaseDataObject,
        /// such as Empty for a group's placeholder row.
        /// </summary>
        static string[] Ids(ContactListDetailPageModel detail, int group) =>
            detail.DetailSource[group].Select(x => (x.Model as Models.BaseDataObject)?.Id ?? x.CellModelType.ToString()).ToArray();

        /// <summary>
        /// Waits for the change and for the contact detail to be back on top and done loading.
        /// While another page is on top, ?. gives null, which is not false, so the wait goes on.
        /// </summary>
        static void Back(AppWorld world, Func<bool> done) => world.Until(() => done() && world.Top<ContactListDetailPageModel>()?.IsLoading == false);

        /// <summary>
        /// A new StoreManagerGen, run on the main thread, reads the local store as it is now.
        /// </summary>
        static T Stored<T>(AppWorld world, Func<StoreManagerGen, System.Threading.Tasks.Task<T>> read) => world.Run(() => read(new StoreManagerGen()));

        [Fact]
        public void DetailShowsHeaderAndGroupsAndOpensMailPhoneAndMap()
        {
            using var world = World();
            var detail = Open(world, "x1");

            // There are three groups in this order, and each one's first row uses its own cell
            // template.
            Assert.Equal(new[] { "Actions", "Opportunités", "Activités" }, detail.DetailSource.Select(x => x.Key));
            Assert.Equal(new[] { typeof(ActionsCellTemplate), typeof(OpportunitiesTemplate), typeof(ActivityTemplate) }, Enumerable.Range(0, 3).Select(x => Cell(world, x, 0).GetType()));
            // The group ids joined: xr under Actions, only xo under Opportunities, and xn before
            // xd under Activities.
            Assert.Equal("xr|xo|xn,xd", string.Join("|", Enumerable.Range(0, 3).Select(x => string.Join(",", Ids(detail, x)))));
            // Tags t3,t1,t2, show as VIP, then Salon, following id order. The third, Partenaire,
            // sits behind the more icon.
            Assert.Equal(("VIP", "Salon", true), (detail.Tag1, detail.Tag2, detail.IsTagMoreIconDisplayed));
            Assert.Equal(("10 Rue de la République", "69001 Lyon"), (detail.Address1, detail.Address2));
            // x1 has a mobile, so both the icon and the mobile bar show.
            Assert.True(detail.MobileIconeDisplay && detail.MobileBarDisplay);

            // MoreTagCommand fills tagContainer with one button per tag and clears Tag1.
            world.Run(() => detail.MoreTagCommand.Execute(null));
            Assert.Equal(new[] { "VIP", "Salon", "Partenaire" }, world.Run(() => world.TopPage.FindByName<WrapLayout>("tagContainer").Children.Select(x => ((Button)x).Text).ToArray()));
            Assert.True(detail.IsRestOfTagsVisible && detail.Tag1 == null);

            // Cleared so that only the three URIs opened next are compared.
            HostPlatform.OpenedUris.Clear();
            world.Run(() => { detail.EmailCommand.Execute(null); detail.CallCommand.Execute(detail.Contact.Mobile); detail.MapCommand.Execute(null); });
            // The mobile loses its spaces in the tel URI. The map query joins both address lines
            // after geo:0,0.
            Assert.Equal("mailto:t.aubry@exemple.fr tel:0611223344 geo:0,0?q=10 Rue de la République 69001 Lyon",
                Uri.UnescapeDataString(string.Join(" ", HostPlatform.OpenedUris.Select(x => x.OriginalString))));

            // A contact with nothing: an empty cell per group, no phone row.
            world.Run(() => world.TopPage.Navigation.PopAsync());
            detail = Open(world, "x2");
            Assert.All(detail.DetailSource, x => Assert.Equal(ContactDetailCellModelType.Empty, x.Single().CellModelType));
            // x2 has no tags either, so the more-tags icon is hidden.
            Assert.False(detail.MobileIconeDisplay || detail.IsTagMoreIconDisplayed);
        }

        [Fact]
        public void CheckInStoresTheCheckinUpdatesTheContactAndWritesItsNote()
        {
            using var world = World();
            var detail = Open(world, "x1");
            // AddCommand asks what to add, and First throws if Check-in is not offered.
            world.Choose = (title, buttons) => buttons.First(x => x == "Check-in");
            world.Run(() => detail.AddCommand.Execute(null));
            var checkIn = world.Until(() => world.Top<CheckInPageModel>());
            // Once loaded, the check-in page lists three check-in types.
            world.Until(() => checkIn.Items?.Count == 3);
            Assert.Equal(new[] { "Appel", "Démonstration", "Visite" }, checkIn.Items.Select(x => x.Name));

            world.Run(() =>
            {
                // The page's content is a StackLayout whose second child is the type list. Row 2,
                // Visite, runs its tap command.
                var cell = (TextCell)((ListView)((StackLayout)((ContentPage)world.TopPage).Content).Children[1]).TemplatedItems[2];
                cell.Command.Execute(cell.CommandParameter);
            });
            // The check-in writes a note, taking Activities from 2 rows to 3.
            Back(world, () => detail.DetailSource[2].Count == 3);
            var checkin = Stored(world, x => x.CheckinStore.GetLatestCheckinByContactId("x1"));
            // The latest check-in for x1 has type ct4, from the Visite row, and the signed-in user
            // u1.
            Assert.Equal(("ct4", "u1"), (checkin.CheckinTypeId, checkin.UserId));
            // The stored contact's LastCheckinAt falls within the last minute, and the open
            // detail's copy is set too.
            Assert.True(Stored(world, x => x.ContactStore.GetItemAsync("x1")).LastCheckinAt > DateTime.Now.AddMinutes(-1) && detail.Contact.LastCheckinAt != null);
            var note = (Note)detail.DetailSource[2][0].Model;
            // The new note, first in Activities, has kind checkin and points to the check-in by
            // its id.
            Assert.Equal(("checkin", "Check-in Visite effectué", checkin.Id), (note.Kind, note.Content, note.ReferenceId));
        }

        [Fact]
        public void NewNoteSavesOnlyText()
        {
            using var world = World();
            var detail = Open(world, "x1");
            world.Choose = (title, buttons) => buttons.First(x => x == "Note");
            world.Run(() => detail.AddCommand.Execute(null));
            var page = world.Until(() => world.Top<NewNotePageModel>());
            // The top page is NewNotePage itself, not a popup.
            Assert.IsType<NewNotePage>(world.TopPage);

            // A text of spaces only is refused, so the note page stays on top.
            world.Run(() => { page.Note = "   "; page.SaveCommand.Execute(null); });
            Assert.Same(page, world.Top<NewNotePageModel>());
            // IsToggled becomes the note's personal-data flag, ContentHasRgpdData.
            world.Run(() => { page.Note = "Rappeler lundi"; page.IsToggled = true; page.SaveCommand.Execute(null); });
            // Activities goes from 2 rows to 3, with the new note first.
            Back(world, () => detail.DetailSource[2].Count == 3);
            var note = (Note)detail.DetailSource[2][0].Model;
            Assert.Equal(("note", "Rappeler lundi", true, "x1"), (note.Kind, note.Content, note.ContentHasRgpdData, note.ContactId));
            // The refused save stored no blank note.
            Assert.DoesNotContain(Stored(world, x => x.NoteStore.GetNotesByContactIdAsync("x1")), x => string.IsNullOrWhiteSpace(x.Content));
        }

        [Fact]
        public void OpportunityWithPickedContactAndUserIsCreatedThenWon()
        {
            using var world = World();
            var detail = Open(world, "x1");
            world.Choose = (title, buttons) => buttons.First(x => x == "Opportunité");
            world.Run(() => detail.AddCommand.Execute(null));
            var form = world.Until(() => world.Top<NewOpportunityPageModel>());
            world.Until(() => form.Tabs != null);

            // ContactCommand opens SearchContactPage as a popup.
            world.Run(() => form.ContactCommand.Execute(null));
            var popup = world.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as SearchContactPage);
            var search = (SearchContactPageModel)popup.BindingContext;
            // TEST aub matches both Aubry and Aubert whatever the case, giving two results and a
            // count text that starts with 2.
            world.Run(() => search.SearchCommand.Execute("TEST aub"));
            world.Until(() => search.Contacts?.Count == 2 && search.CountText.StartsWith("2 "));
            // Row 1 is Aubry. The tap sets the form's contact name to first name and last name.
            world.Run(() => popup.FindByName<ListView>("list").NotifyRowTapped(1, null));
            world.Until(() => form.ContactName == "Test Aubry");

            world.Run(() => form.UserCommand.Execute(null));
            var users = world.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as SearchUserPage);
            // The user picker lists two users, and row 0 is Julien Bernard, u2.
            world.Until(() => ((SearchUserPageModel)users.BindingContext).Users?.Count == 2);
            world.Run(() => users.FindByName<ListView>("list").NotifyRowTapped(0, null));
            world.Until(() => form.UserName == "Julien Bernard");

            // Step index 2 becomes step os3 on the saved opportunity.
            world.Run(() => { form.Subject = "Livraison"; form.SelectedIndex = 2; form.SaveCommand.Execute(null); });
            // Opportunities grows from xo alone to two rows.
            Back(world, () => detail.DetailSource[1].Count == 2);
            var opportunity = (Opportunity)detail.DetailSource[1].First(x => ((Opportunity)x.Model).Subject == "Livraison").Model;
            // It is saved in progress, for x1 and the picked user u2.
            Assert.Equal(("x1", "u2", "os3", "inProgress"), (opportunity.ContactId, opportunity.UserId, opportunity.OpportunityStepId, opportunity.State));

            world.Run(() => detail.ModifyOpportunityCommand.Execute(opportunity));
            var sheet = world.Until(() => world.Top<OpportunityDetailPageModel>());
            // The sheet opens on the opportunity's step, index 2.
            world.Until(() => sheet.SelectedIndex == 2);
            // Terminating asks for a confirmation, and the first button confirms.
            world.Choose = (title, buttons) => buttons.First();
            world.Run(() => sheet.TerminateCommand.Execute("won"));
            // A won opportunity leaves the group, which goes back to one row. Its stored state is
            // won, with a done date.
            Back(world, () => detail.DetailSource[1].Count == 1);
            var stored = Stored(world, x => x.OpportunityStore.GetItemAsync(opportunity.Id));
            Assert.True(stored.State == "won" && stored.DoneAt != null);
            var note = (Note)detail.DetailSource[2][0].Model;
            // Termination writes an opportunity note, first in Activities, that refers to the
            // opportunity and holds its subject in bold followed by Gagnée.
            Assert.Equal(("opportunity", opportunity.Id, "<b>Livraison</b><br />Gagnée<br />"), (note.Kind, note.ReferenceId, note.Content));
        }

        [Fact]
        public void WithoutStepsAndForAUserTheStoreDoesNotKnowAnOpportunityAsksForTheUserThenIsCreatedAndWon()
        {
            using var world = new AppWorld();
            // With no opportunity steps at all, the form's step tabs are empty.
            System.IO.File.WriteAllText(System.IO.Path.Combine(world.DataFolder, "OpportunityStep.json"), "[]");
            // Credentials for a new user u9. The only contact added is a bare x1.
            world.Write("Credentials", new { email = "stagiaire@exemple.fr", password = "demo3", userId = "u9" });
            world.Write("Contact", new { id = "x1", firstname = "Test", lastname = "Aubry" });
            // SignIn returns the world, so it is chained into Open.
            var detail = Open(world.SignIn("stagiaire@exemple.fr", "demo3"), "x1");
            // One chooser answers both questions: Opportunité on the add sheet, Ok on the alert.
            world.Choose = (title, buttons) => buttons.First(x => x == "Opportunité" || x == "Ok");
            world.Run(() => detail.AddCommand.Execute(null));
            var form = world.Until(() => world.Top<NewOpportunityPageModel>());
            Assert.Empty(world.Until(() => form.Tabs));

            world.Run(() => { form.Subject = "Livraison"; form.SaveCommand.Execute(null); });
            // Saving without a user raises a second question, an alert, and the form stays open.
            world.Until(() => world.Questions.Count == 2);
            Assert.Same(form, world.Top<NewOpportunityPageModel>());
            world.Run(() => form.UserCommand.Execute(null));
            var users = world.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as SearchUserPage);
            world.Until(() => ((SearchUserPageModel)users.BindingContext).Users?.Count == 2);
            world.Run(() => users.FindByName<ListView>("list").NotifyRowTapped(0, null));
            world.Until(() => form.UserName == "Julien Bernard");
            // Once u2 is picked, the save goes through.
            world.Run(() => form.SaveCommand.Execute(null));
            Back(world, () => detail.DetailSource[1][0].Model is Opportunity);
            var opportunity = (Opportunity)detail.DetailSource[1][0].Model;
            // No step is set, since there are none.
            Assert.Equal(("x1", "u2", null), (opportunity.ContactId, opportunity.UserId, opportunity.OpportunityStepId));

            world.Run(() => detail.ModifyOpportunityCommand.Execute(opportunity));
            var sheet = world.Until(() => world.Top<OpportunityDetailPageModel>());
            world.Choose = (title, buttons) => buttons.First();
            world.Run(() => sheet.TerminateCommand.Execute("won"));
            // Once won, it leaves the group, whose only row is then the Empty placeholder.
            Back(world, () => detail.DetailSource[1][0].CellModelType == ContactDetailCellModelType.Empty);
            Assert.Equal("won", Stored(world, x => x.OpportunityStore.GetItemAsync(opportunity.Id)).State);
        }

        /// <summary>The cell the list view makes for an item; a tap on one of its context actions.</summary>
        static Cell Cell(AppWorld world, int group, int index) => world.Run(() => ((ITemplatedItemsList<Cell>)((ListView)((Grid)((StackLayout)
            ((ContentPage)world.TopPage).Content).Children[0]).Children[0]).TemplatedItems).GetGroup(group)[index]);

        /// <summary>
        /// Runs the command of the context action whose text matches, as a tap on that menu item
        /// would. First throws if no action has that text.
        /// </summary>
        static void Menu(AppWorld world, int group, string text, int index = 0) =>
            world.Run(() => { var item = Cell(world, group, index).ContextActions.First(x => x.Text == text); item.Command.Execute(item.CommandParameter); });

        [Fact]
        public void CellActionsPostponeEndAndDeleteWhatTheyAskFor()
        {
            using var world = World();
            var detail = Open(world, "x1");
            // Modifier on the reminder asks when, and Demain moves it to tomorrow.
            world.Choose = (title, buttons) => buttons.First(x => x == "Demain");
            Menu(world, 0, "Modifier");
            Back(world, () => ((Note)detail.DetailSource[0][0].Model).ReminderAt?.Date == DateTime.Today.AddDays(1));
            // Terminer ends the reminder: it moves to Activities (2 rows to 3), and Actions keeps
            // only its Empty row.
            Menu(world, 0, "Terminer");
            Back(world, () => detail.DetailSource[2].Count == 3);
            Assert.Equal("Empty", Ids(detail, 0).Single());

            // The opportunity's form, opened from its detail, keeps its step and its personal-data flag.
            Menu(world, 1, "Modifier");
            var sheet = world.Until(() => world.Top<OpportunityDetailPageModel>());
            // The sheet's ModifyCommand opens the form, which is loaded once its subject reads
            // Four.
            world.Run(() => sheet.ModifyCommand.Execute(null));
            var form = world.Until(() => world.Top<NewOpportunityPageModel>());
            world.Until(() => form.Subject == "Four");
            world.Run(() => { form.Subject = "Four à pain"; form.SaveCommand.Execute(null); });
            // Saving goes back to the sheet, which shows the new subject.
            world.Until(() => sheet.Subject == "Four à pain");
            var modified = Stored(world, x => x.OpportunityStore.GetItemAsync("xo"));
            // Only the subject changed: the step os2 and the personal-data flag are kept.
            Assert.Equal(("os2", true), (modified.OpportunityStepId, modified.ContentHasRgpdData));
            world.Run(() => world.TopPage.Navigation.PopAsync());

            // Terminer on the opportunity asks for the outcome. Perdue makes it lost and writes a
            // note holding its subject, so Activities grows to 4 rows.
            world.Choose = (title, buttons) => buttons.First(x => x == "Perdue");
            Menu(world, 1, "Terminer");
            Back(world, () => detail.DetailSource[2].Count == 4);
            Assert.Equal("lost", Stored(world, x => x.OpportunityStore.GetItemAsync("xo")).State);
            Assert.Contains("Four à pain", ((Note)detail.DetailSource[2][0].Model).Content);

            // Activity row 1 is xn. Its tap gesture opens a popup whose detail label shows the
            // note's content.
            world.Run(() => { var tap = (TapGestureRecognizer)((ViewCell)Cell(world, 2, 1)).View.GestureRecognizers[0]; tap.Command.Execute(tap.CommandParameter); });
            Assert.Equal("Vu le gérant", world.Run(() => PopupNavigation.Instance.PopupStack.Last().FindByName<Label>("detail").Text));
            // The two delete confirmations are answered in turn: Non, then Oui.
            var answers = new System.Collections.Generic.Queue<string>(new[] { "Non", "Oui" });
            world.Choose = (title, buttons) => answers.Dequeue();
            Menu(world, 2, "Supprimer", 1);
            // One answer left means the first question was asked and refused, so xn must still be
            // stored.
            world.Until(() => answers.Count == 1);
            Assert.NotNull(Stored(world, x => x.NoteStore.GetItemAsync("xn")));
            // The second delete is confirmed and xn leaves Activities. The opportunity note stays
            // first, followed by xd and xr in any order.
            Menu(world, 2, "Supprimer", 1);
            Back(world, () => !Ids(detail, 2).Contains("xn"));
            Assert.Equal(new[] { "xd", "xr" }, Ids(detail, 2).Skip(1).OrderBy(x => x));
        }

        [Fact]
        public void ModifiedContactComesBackToTheList()
        {
            using var world = World();
            var list = world.Until(() => world.Top<ContactListTab2PageModel>());
            var detail = Open(world, "x1");
            // Records the action of the last change raised by the list's Contacts collection.
            NotifyCollectionChangedAction? change = null;
            list.Contacts.CollectionChanged += (s, e) => change = e.Action;

            world.Run(() => detail.ModifyCommand.Execute(null));
            var form = world.Until(() => world.Top<NewContactPageModel>());
            // The form is ready when it shows the last name and is professional, since x1 has a
            // company.
            world.Until(() => form.Lastname == "Aubry" && form.IsProfessional);
            world.Run(() => { form.Lastname = "Aubry-Martin"; form.SaveCommand.Execute(null); });
            // The list replaces x1's item in place rather than removing and re-adding it.
            Back(world, () => change == NotifyCollectionChangedAction.Replace);
            // The shown name is first name, then last name, on the list and on the open detail
            // alike.
            Assert.Equal("Test Aubry-Martin", list.Contacts.Single(x => x.Id == "x1").Name);
            Assert.Equal("Test Aubry-Martin", detail.Contact.Name);
        }
    }
}
