/*
 * Drives the Contacts tab through an app harness that signs in, runs actions, waits on conditions
 * and reads the top page model. The tests cover paging in blocks of fifty, search, adding, the
 * companies segment and each filter family. Helpers near the end perform the common user steps and
 * block until the tab or filter list has reloaded: finding the tab, searching, opening filters,
 * ticking a category and applying. Rows builds a set of contacts that share the last name Zfiltre,
 * so a search narrows the list to them before filters are tested.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using ZENRERO.Models.DataObjects;
using ZENRERO.ViewModels;
using Segments = SegmentedControl.FormsPlugin.Abstractions.SegmentedControl;

namespace ZENRERO.Tests
{
    /// <summary>The Contacts tab: its two lists, the search, adding, and the filter screens.</summary>
    public class ContactsTabTests : IDisposable
    {
        // The selected segment is static: every test starts and ends on the contacts.
        public ContactsTabTests() => ContactListTab2PageModel.TabIndex = 0;

        /// <summary>
        /// Resets the static segment index and the default culture, which two tests set to fr-FR,
        /// so later tests do not inherit either.
        /// </summary>
        public void Dispose() => (ContactListTab2PageModel.TabIndex, CultureInfo.DefaultThreadCurrentCulture) = (0, null);

        [Fact]
        public void ContactsComeByLastNameFiftyAtATimeAndATapOpensTheDetail()
        {
            using var world = new AppWorld();
            var tab = Tab(world.SignIn());
            // The expected order is all stored last names sorted in the current culture, which is
            // the order the tab's first page must match.
            var all = world.Read("Contact").Select(c => (string)c["lastname"]).OrderBy(n => n, StringComparer.CurrentCulture).ToList();
            Assert.Equal(all.Take(50), tab.Contacts.Select(c => c.Lastname));
            Assert.True(tab.IsLoadMore);

            // Loading more appends the remaining contacts, and with none left the load-more flag
            // turns off.
            world.Run(() => tab.LoadMoreCommand.Execute(null));
            world.Until(() => tab.Contacts.Count > 50);
            Assert.Equal(all, tab.Contacts.Select(c => c.Lastname));
            Assert.False(tab.IsLoadMore);

            // Contacts is read with ?. because a refresh may leave the list null for a moment; the
            // refresh ends back at the first fifty.
            world.Run(() => tab.RefreshCommand.Execute(null));
            world.Until(() => !tab.IsRefreshing && tab.Contacts?.Count == 50);

            var contact = tab.Contacts[1];
            world.Run(() => tab.SelectedCommand.Execute(contact));
            var detail = world.Until(() => world.Top<ContactListDetailPageModel>());
            // An edited contact sent back replaces its row; one that is not listed changes nothing.
            var edited = new Contact { Id = contact.Id };
            // Both messages are resent on each poll until the tab has handled them: the "ailleurs"
            // id matches no row, and the one sharing row 1's id must take that row's place.
            world.Until(() =>
            {
                MessagingCenter.Send(detail, "ReloadContacts", new Contact { Id = "ailleurs" });
                MessagingCenter.Send(detail, "ReloadContacts", edited);
                return tab.Contacts[1] == edited;
            });
        }

        [Fact]
        public void ASearchByTwoWordsKeepsTheContactsHavingBothAndItsClearingBringsBackAllAndTheFilters()
        {
            using var world = new AppWorld().SignIn();
            var tab = Tab(world);
            // Both words must match, regardless of case, so only c01 is left.
            Search(world, tab, "Ali DUR");
            Assert.Equal(new[] { "c01" }, tab.Contacts.Select(c => c.Id));

            // Clearing the search restores the first page of fifty, and the filter screen still
            // offers all eight categories in this order.
            Search(world, tab, "");
            Assert.Equal(50, tab.Contacts.Count);
            Assert.Equal(new[] { "Statut", "Check In", "Poids", "Tags", "Code Postal", "Source de Collecte", "Equipe de vente", "Suivi par" },
                OpenFilters(world, tab).FiltersVisible.Select(f => f.CategoryName));
        }

        [Fact]
        public void AddAsksProfessionalOrPrivateForTheAccountsBothPreferenceAndAddsACompanyOnTheCompanies()
        {
            using var world = new AppWorld().SignIn();
            var tab = Tab(world);
            world.Run(() => tab.AddCommand.Execute(null)); // cancelled
            // The cancelled Add still asked its question once.
            world.Until(() => world.Questions.Count == 1);
            // From now on every question is answered "Professionnel".
            world.Choose = (title, buttons) => "Professionnel";
            world.Run(() => tab.AddCommand.Execute(null));
            world.Until(() => world.Top<NewContactPageModel>());
            // Both questions carry the same title, trailing space included.
            Assert.Equal(new[] { "Ajouter ", "Ajouter " }, world.Questions);
            // The stack holds the tab's page and the new contact page.
            Assert.Equal(2, world.Run(() => world.TopPage.Navigation.NavigationStack.Count));

            world.Run(() => world.TopPage.Navigation.PopAsync());
            // Segment 1 is the companies, where Add opens the new company page.
            world.Run(() => Segment(world).SelectedSegment = 1);
            world.Run(() => tab.AddCommand.Execute(null));
            world.Until(() => world.Top<NewCompanyPageModel>());
        }

        [Fact]
        public void TheCompaniesSegmentSearchesByNameAndPagesWithinTheSearchOnly()
        {
            using var world = new AppWorld();
            // Writes sixty companies, s01 to s60, named "Société 01" to "Société 60".
            world.Write("Company", Enumerable.Range(1, 60).Select(i => (object)new { id = $"s{i:00}", name = $"Société {i:00}" }).ToArray());
            var tab = Tab(world.SignIn());
            world.Run(() => Segment(world).SelectedSegment = 1);
            world.Until(() => !tab.IsLoading);
            Assert.Equal(50, tab.Companies.Count);

            // The uppercase search still matches "Société", so matching ignores case, and its
            // sixty hits are more than one page.
            Search(world, tab, "SOCIÉTÉ");
            Assert.True(tab.IsLoadMore);
            world.Run(() => tab.LoadMoreCommand.Execute(null));
            world.Until(() => tab.Companies.Count > 50);
            Assert.Equal(Enumerable.Range(1, 60).Select(i => $"Société {i:00}"), tab.Companies.Select(c => c.Name));
            Assert.False(tab.IsLoadMore);
            world.Run(() => tab.RefreshCommand.Execute(null));
            world.Until(() => !tab.IsRefreshing);
            // The refresh keeps the search and returns to its first fifty matches.
            Assert.Equal(50, tab.Companies.Count(c => c.Name.StartsWith("Société")));

            // Once the search is cleared, the next page is that of all the companies.
            Search(world, tab, "");
            world.Run(() => tab.LoadMoreCommand.Execute(null));
            world.Until(() => tab.Companies.Count > 50);
            // Sixty-five distinct ids, more than the sixty written, show the second page now draws
            // on all stored companies and not only the earlier matches.
            Assert.Equal(65, tab.Companies.Select(c => c.Id).Distinct().Count());

            world.Run(() => tab.CompanySelectedCommand.Execute(tab.Companies[0]));
            world.Until(() => world.Top<CompanyDetailPageModel>());
            world.Run(() => world.TopPage.Navigation.PopAsync());
            // Back on the contacts, their own next page is offered again.
            world.Run(() => Segment(world).SelectedSegment = 0);
            world.Until(() => !tab.IsLoading);
            Assert.True(tab.IsLoadMore);
        }

        /// <summary>Each filter rule family, in a French culture, on the test's contacts found by name: the category's ticks, then the contacts shown.</summary>
        [Theory]
        [InlineData("Statut", "Tous", "client client20 lead noir orange rouge vert")]
        [InlineData("Statut", "Tous|Client", "client client20")]
        [InlineData("Check In", "Vert|Rouge", "client20 rouge vert")]
        [InlineData("Check In", "Orange|Noir", "noir orange")]
        [InlineData("Check In", "Rouge|Tous", "client20 noir orange rouge vert")]
        [InlineData("Poids", "2|5", "w2 w5")]
        [InlineData("Tags", "VIP|Partenaire", "t1 t23")]
        [InlineData("Code Postal", "750|69", "cp cpsoc")]
        [InlineData("Source de Collecte", "Site web|Recommandation", "cs1 cs3")]
        [InlineData("Equipe de vente", "Équipe Lyon", "st1u1")]
        [InlineData("Suivi par", "Julien Bernard", "st2u2")]
        [InlineData("Suivi par", "Camille Martin", "st1u1 st2u1", "manager@exemple.fr", "demo2")]
        public void AFilterShowsTheContactsOfItsRule(string category, string ticks, string shown, string email = "commercial@exemple.fr", string password = "demo")
        {
            // Every filter label below is French, and the Dispose method resets this culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
            using var world = new AppWorld();
            world.Write("Contact", Rows());
            var tab = Tab(world.SignIn(email, password));
            // "zfiltre" narrows the list to the rows Rows writes.
            Search(world, tab, "zfiltre");
            var list = OpenFilters(world, tab);
            // Ticking another category must not change the collect-source choices, which are
            // captured first as a reference.
            var sources = Items(list, "Source de Collecte");
            Pick(world, list, category, ticks.Split('|'));
            Assert.Equal(sources, Items(list, "Source de Collecte"));

            // For example, "750|69" yields "cp cpsoc": Pick validates only the first postal code,
            // so cp69 is left out, and cpsoc matches through its company zip code.
            Assert.Equal(shown, Apply(world, tab, list));
            Assert.True(tab.IsFilterActiveDisplay);
        }

        [Fact]
        public void AFilteredListPagesWithinItsFilterInAFrenchCulture()
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
            using var world = new AppWorld();
            var checkedIn = DateTime.UtcNow.AddDays(-3);
            // Fifty-five contacts checked in three days ago, plus "w" with no check-in, which the
            // Vert filter must leave out.
            world.Write("Contact", Enumerable.Range(0, 55).Select(i => (object)new { id = $"v{i:00}", lastname = "Zvert", firstname = $"v{i:00}", qualification = "lead", allowCheckin = true, lastCheckinAt = checkedIn })
                .Append(new { id = "w", lastname = "Zvert", firstname = "w", qualification = "lead", allowCheckin = true }).ToArray());
            var tab = Tab(world.SignIn());
            Search(world, tab, "zvert");
            var list = OpenFilters(world, tab);
            Pick(world, list, "Check In", "Vert");
            Apply(world, tab, list);
            // The fifty-five matches fill a first page of fifty and leave more to load.
            Assert.Equal(50, tab.Contacts.Count);
            Assert.True(tab.IsLoadMore);

            world.Run(() => tab.LoadMoreCommand.Execute(null));
            world.Until(() => tab.Contacts.Count > 50);
            // The ids are compared after an ordinal sort so the shown order does not matter; all
            // fifty-five, and not "w", must be there.
            Assert.Equal(Enumerable.Range(0, 55).Select(i => $"v{i:00}"), tab.Contacts.Select(c => c.Id).OrderBy(x => x, StringComparer.Ordinal));
            Assert.False(tab.IsLoadMore);
        }

        [Fact]
        public void TeamAndCoworkerNarrowEachOtherAndBackClearsTheFilters()
        {
            using var world = new AppWorld();
            world.Write("Contact", Rows());
            var tab = Tab(world.SignIn());
            Search(world, tab, "zfiltre");
            var list = OpenFilters(world, tab);
            // Snapshots the items of the three categories that depend on each other.
            string[][] Lists() => new[] { "Source de Collecte", "Equipe de vente", "Suivi par" }.Select(c => Items(list, c)).ToArray();
            var initial = Lists();
            Pick(world, list, "Equipe de vente", "Équipe Lyon");
            // Ticking Équipe Lyon leaves one coworker in "Suivi par".
            Assert.Equal(new[] { "Camille Martin" }, Items(list, "Suivi par"));
            Assert.Equal("st1u1", Apply(world, tab, list));

            list = OpenFilters(world, tab);
            // Back from the filters clears them, so all twenty-three rows from Rows show again.
            world.Run(() => list.BackCommand.Execute(null));
            world.Until(() => world.Top<ContactListTab2PageModel>() == tab && !tab.IsLoading);
            Assert.False(tab.IsFilterActiveDisplay);
            Assert.Equal(Rows().Length, tab.Contacts.Count);

            list = OpenFilters(world, tab);
            // Reopened, the lists are as they were before any tick.
            Assert.Equal(initial, Lists());
            Pick(world, list, "Suivi par", "Julien Bernard");
            // Ticking a coworker in turn narrows the teams to one.
            Assert.Equal(new[] { "Équipe Paris" }, Items(list, "Equipe de vente"));
            // Unticked, the coworker no longer narrows the teams.
            Pick(world, list, "Suivi par", "Julien Bernard");
            Assert.Equal(initial[1], Items(list, "Equipe de vente"));
        }

        /// <summary>
        /// Builds twenty-three contacts, all last-named Zfiltre, each told apart by its first name,
        /// which the filter tests compare.
        /// </summary>
        static object[] Rows()
        {
            var now = DateTime.UtcNow;
            object Z(string name, object fields)
            {
                // Defaults shared by every row: no check-in and weight 0, which Merge then
                // overrides with the fields given.
                var row = JObject.FromObject(new { id = "z-" + name, lastname = "Zfiltre", firstname = name, allowCheckin = false, weight = 0 });
                row.Merge(JObject.FromObject(fields));
                return row;
            }
            // A check-in contact whose last check-in was the given number of days ago, or never
            // when days is null.
            object Checkin(string name, string qualification, int? days) =>
                Z(name, new { qualification, allowCheckin = true, lastCheckinAt = days.HasValue ? now.AddDays(-days.Value) : (DateTime?)null });
            // The account a1's check-in durations: lead 7 then 14 days, client 30 then 30.
            return new[]
            {
                Z("lead", new { qualification = "lead" }), Z("client", new { qualification = "client" }), Z("autre", new { qualification = "inconnue" }),
                Checkin("vert", "lead", 3), Checkin("orange", "lead", 10), Checkin("rouge", "lead", 25), Checkin("noir", "lead", null),
                Checkin("client20", "client", 20), Z("w2", new { weight = 2 }), Z("w4", new { weight = 4 }), Z("w5", new { weight = 5 }),
                Z("t1", new { tags = "t1," }), Z("t23", new { tags = "t2,t3," }), Z("t4", new { tags = "t4," }),
                Z("cp", new { zipCode = "75011" }), Z("cpsoc", new { companyZipCode = "75008" }), Z("cp69", new { zipCode = "69001" }),
                Z("cs1", new { collectSourceId = "cs1" }), Z("cs2", new { collectSourceId = "cs2" }), Z("cs3", new { collectSourceId = "cs3" }),
                Z("st1u1", new { salesTeamId = "st1", userId = "u1" }), Z("st2u1", new { salesTeamId = "st2", userId = "u1" }),
                Z("st2u2", new { salesTeamId = "st2", userId = "u2" }),
            };
        }

        /// <summary>
        /// Waits until the top page model is the tab, done loading, with its companies list filled;
        /// returning null keeps it waiting.
        /// </summary>
        static ContactListTab2PageModel Tab(AppWorld world) =>
            world.Until(() => world.Top<ContactListTab2PageModel>() is { IsLoading: false, Companies: not null } tab ? tab : null);

        /// <summary>
        /// Finds the segmented control by its name on the current top page.
        /// </summary>
        static Segments Segment(AppWorld world) => world.TopPage.FindByName<Segments>("SegControl");

        /// <summary>Types in the page's search bar, which searches 500 ms later, and waits for the lists it reloads.</summary>
        static void Search(AppWorld world, ContactListTab2PageModel tab, string text)
        {
            // Keeps the old companies list and sets the text in the same step, so the wait below
            // can spot a reload by a new list instance.
            var before = world.Run(() => { var companies = tab.Companies; tab.SearchText = text; return companies; });
            world.Until(() => tab.Companies != null && tab.Companies != before && !tab.IsLoading);
        }

        static FilterListPageModel OpenFilters(AppWorld world, ContactListTab2PageModel tab)
        {
            world.Run(() => tab.FilterCommand.Execute(null));
            // Waits until the filter list is on top and its visible filters have loaded.
            return world.Until(() => world.Top<FilterListPageModel>() is { IsLoading: false, FiltersVisible: not null } list ? list : null);
        }

        static string[] Items(FilterListPageModel list, string category) =>
            list.Filters.Single(f => f.CategoryName == category).CategoryItemSource.Select(i => i.PropertyName).ToArray();

        /// <summary>Taps the category, ticks the labels, Valid. Postal codes are typed in turn: the first validated, the next cancelled.</summary>
        static void Pick(AppWorld world, FilterListPageModel list, string category, params string[] labels)
        {
            var filter = list.FiltersVisible.Single(f => f.CategoryName == category);
            // Postal codes run one round per label; every other category ticks all its labels in a
            // single round.
            foreach (var round in category == "Code Postal" ? labels.Select(l => new[] { l }) : new[] { labels })
            {
                world.Run(() => list.ItemSelectedCommand.Execute(filter));
                if (category == "Code Postal")
                {
                    var postal = world.Until(() => world.Top<SearchPostalPageModel>());
                    // Only a round whose code equals the first label validates; later codes are
                    // typed, then backed out of.
                    world.Run(() => { postal.SearchText = round[0]; (round[0] == labels[0] ? postal.ValidateCommand : postal.BackCommand).Execute(null); });
                }
                else
                {
                    var detail = world.Until(() => world.Top<FilterDetailPageModel>());
                    world.Run(() => { foreach (var tick in round) detail.ItemSelectedCommand.Execute(detail.Items.Single(i => i.PropertyName == tick)); });
                    world.Run(() => detail.ValidateCommand.Execute(null));
                }
                // Each round ends back on the same filter list, once it has finished loading.
                world.Until(() => world.Top<FilterListPageModel>() == list && !list.IsLoading);
            }
        }

        /// <summary>Apply, then the first names of the contacts the list shows.</summary>
        static string Apply(AppWorld world, ContactListTab2PageModel tab, FilterListPageModel list)
        {
            world.Run(() => list.ApplyCommand.Execute(null));
            world.Until(() => world.Top<ContactListTab2PageModel>() == tab && !tab.IsLoading);
            // An ordinal sort makes the returned string independent of list order and culture.
            return string.Join(" ", tab.Contacts.Select(c => c.Firstname).OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
