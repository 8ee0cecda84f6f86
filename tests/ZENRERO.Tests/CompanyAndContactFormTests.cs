/*
 * Drives the signed-in app through AppWorld, as a user would, to create and modify companies and
 * contacts from their forms. It then checks the form fields, the page on top, the backend's JSON
 * tables and the local store. OpenTab signs in and waits for the contacts tab, NewCompany and
 * NewPrivateContact build on it to open a loaded form, and PickAddress types into a form's address
 * entry. Answers to alerts and action sheets are scripted by replacing world.Choose before the
 * command that asks them, and commands are run on the host's main thread through world.Run. The
 * static tab segment is shared by all tests and is reset by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using ZENRERO.Controls;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Models;
using ZENRERO.Pages;
using ZENRERO.ViewModels;
using PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation;

namespace ZENRERO.Tests
{
    public class CompanyAndContactFormTests
    {
        // The tab's segment is static: each test starts on the contacts.
        public CompanyAndContactFormTests() => ContactListTab2PageModel.TabIndex = 0;

        /// <summary>Signs in, waits for the sync; gives the contacts tab on its segment (0 contacts, 1 companies).</summary>
        static ContactListTab2PageModel OpenTab(AppWorld world, int segment)
        {
            // Returns only after the login has replaced MainPage with the TabbedPage.
            world.SignIn();
            // As the summary above says, the sync has ended once the popup stack is empty, and the
            // tab is read only after that.
            world.Until(() => !PopupNavigation.Instance.PopupStack.Any());
            // Top returns null until the page on top is bound to this model. Until retries every
            // 50 ms for up to 20 seconds and then throws TimeoutException.
            var tab = world.Until(() => world.Top<ContactListTab2PageModel>());
            // Segment 0 is already selected by the constructor, so only the companies segment (1)
            // needs TabSelectedChanged, which is run on the main thread.
            if (segment != 0)
                world.Run(() => tab.TabSelectedChanged(segment));
            return tab;
        }

        static NewCompanyPageModel NewCompany(AppWorld world)
        {
            var tab = OpenTab(world, 1);
            // On the companies segment, AddCommand opens the company form, not the contact one.
            world.Run(() => tab.AddCommand.Execute(null));
            // The form counts as loaded when CompanyDetails holds its 10 fields. The tests index
            // them: 0 email, 1 phone, 2 mobile, 3 web, 4 SIRET.
            return world.Until(() => world.Top<NewCompanyPageModel>() is NewCompanyPageModel m && m.CompanyDetails.Count == 10 ? m : null);
        }

        static NewContactPageModel NewPrivateContact(AppWorld world)
        {
            // The contact kind is asked on an action sheet. This chooser answers Particulier when
            // it is offered, and otherwise gives the last button, the cancel one by AppWorld's
            // default.
            world.Choose = (title, buttons) => buttons.Contains("Particulier") ? "Particulier" : buttons.Last();
            var tab = OpenTab(world, 0);
            world.Run(() => tab.AddCommand.Execute(null));
            // CollectSources is set once the form has loaded its lists. The tests pick a source
            // from it, so the form is returned only then.
            return world.Until(() => world.Top<NewContactPageModel>() is NewContactPageModel m && m.CollectSources != null ? m : null);
        }

        /// <summary>
        /// Yields the element first, then every logical descendant depth-first. For a page whose
        /// content is a StackLayout holding an Entry, the order is page, layout, entry.
        /// </summary>
        static IEnumerable<Element> All(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        /// <summary>Types in the page's address entry as a keyboard does; online, picks the only suggestion, if one is found.</summary>
        static bool PickAddress(AppWorld world, string listName, bool found = true)
        {
            var page = world.TopPage;
            // Single fails the test unless the page has exactly one entry with the placeholder
            // Adresse.
            var entry = world.Run(() => All(page).OfType<BorderlessEntry>().Single(e => e.Placeholder == "Adresse"));
            // Two successive texts give two text changes, as typing does, and the entry ends on 10
            // rue de la.
            world.Run(() => { entry.Text = "1"; entry.Text = "10 rue de la"; });
            var list = world.Run(() => page.FindByName<ListView>(listName));
            // Offline, or when the caller expects no result, there is no state to wait for. After
            // 1.5 s the suggestion list must still be empty, and false tells the caller to skip
            // its address checks.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet || !found)
            {
                Thread.Sleep(1500);
                Assert.Empty(world.Run(() => ((IEnumerable<PlaceLocation>)list.ItemsSource).ToList()));
                return false;
            }
            // Online, the list must be visible and hold exactly one PlaceLocation before row 0 is
            // tapped.
            world.Until(() => list.IsVisible && ((IEnumerable<PlaceLocation>)list.ItemsSource).Count() == 1);
            // NotifyRowTapped raises the same item tap as a finger on row 0. Picking a suggestion
            // hides the list, which the next wait checks.
            world.Run(() => list.NotifyRowTapped(0, list.TemplatedItems[0]));
            world.Until(() => !list.IsVisible);
            return true;
        }

        [Fact]
        public void CompanyFromOpenDataIsCreatedShownInItsDetailAndFoundInTheList()
        {
            using var world = new AppWorld();
            var form = NewCompany(world);
            // The same chooser answers both questions the search asks: first the action sheet
            // button ending in depuis openData, then the register result MENUISERIE LEROY. Any
            // other question gets the last button.
            world.Choose = (title, buttons) => buttons.FirstOrDefault(b => b.EndsWith("depuis openData") || b == "MENUISERIE LEROY") ?? buttons.Last();
            // CompanyLabel is set as the entry would set it, and the same text is passed as the
            // command parameter.
            world.Run(() => { form.CompanyLabel = "menuiserie"; form.CompanyCommand.Execute("menuiserie"); });
            // Field 4 is the SIRET. Waiting on it is enough before the label and address fields
            // are read all at once below.
            world.Until(() => form.CompanyDetails[4].Text == "80312345600012");
            Assert.Equal(new[] { "MENUISERIE LEROY", "12 QUAI DES CHARTRONS", "BORDEAUX", "33000", "FRANCE" },
                new[] { form.CompanyLabel, form.SearchText, form.Locality, form.PostalCode, form.Country });

            world.Run(() => form.SaveCommand.Execute(null));
            // Saving a new company opens that company's detail, and its Ape is the register's
            // code.
            var detail = world.Until(() => world.Top<CompanyDetailPageModel>());
            Assert.Equal("1623Z", detail.Company.Ape);
            // Until waits for Contacts to be loaded (not null). A new company has no contact in
            // its first group.
            Assert.Empty(world.Until(() => detail.Contacts)[0]);
            // The form is taken out of the navigation: back from the detail is the list.
            var navigation = world.TopPage.Navigation;
            Assert.Equal(new[] { typeof(ContactListTab2Page), typeof(CompanyDetailPage) }, navigation.NavigationStack.Select(p => p.GetType()));
            // The backend's Company table on disk got the row, with the name and siret the
            // register gave.
            Assert.Contains(world.Read("Company"), c => (string)c["name"] == "MENUISERIE LEROY" && (string)c["siret"] == "80312345600012");

            world.Run(() => navigation.PopAsync());
            var tab = world.Top<ContactListTab2PageModel>();
            // After a manual refresh, the wait needs both IsRefreshing false and the company in
            // Companies. The ?. with == true keeps a null Companies from throwing while it waits.
            world.Run(() => tab.RefreshCommand.Execute(null));
            world.Until(() => !tab.IsRefreshing && tab.Companies?.Any(c => c.Name == "MENUISERIE LEROY") == true);
        }

        [Fact]
        public void AStoredCompanyPickedInTheNewCompanyFormIsUpdatedNotCopied()
        {
            using var world = new AppWorld();
            var form = NewCompany(world);
            world.Choose = (title, buttons) => buttons.FirstOrDefault(b => b == "Garage du Centre") ?? buttons.Last();
            world.Run(() => { form.CompanyLabel = "Garage"; form.CompanyCommand.Execute("Garage"); });
            world.Until(() => form.CompanyDetails[0].Text == "contact@centre.fr");
            // Only the email is changed before saving.
            world.Run(() => { form.CompanyDetails[0].Text = "accueil@centre.info"; form.SaveCommand.Execute(null); });
            world.Until(() => world.Top<ContactListTab2PageModel>());
            // A fresh StoreManagerGen reads the local store. There are still 5 companies and co2
            // itself carries the new email, so the save updated it rather than adding a copy.
            var companies = world.Run(() => new StoreManagerGen().CompanyStore.GetItemsAsync(false, true));
            Assert.Equal(5, companies.Count());
            Assert.Equal("accueil@centre.info", companies.Single(c => c.Id == "co2").Email);
        }

        [Fact]
        public void AddressPickedFromTheSuggestionsFillsPostalCodeTownAndCountryWhenOnline()
        {
            using var world = new AppWorld();
            var form = NewCompany(world);
            // PickAddress returns false offline, so the filled fields are checked only when a
            // suggestion was actually picked.
            if (PickAddress(world, "listPro"))
            {
                // Postal code is the field waited on. The street, town and country come from the
                // same suggestion.
                world.Until(() => form.PostalCode == "69001");
                Assert.Equal(new[] { "10 Rue de la République", "Lyon", "France" }, new[] { form.SearchText, form.Locality, form.Country });
            }
        }

        [Fact]
        public void AFailedAddressSearchLeavesTheFormAsItIs()
        {
            using var world = new AppWorld();
            // The backend's places table becomes text that is not JSON, so the address search has
            // nothing usable to return.
            System.IO.File.WriteAllText(System.IO.Path.Combine(world.DataFolder, "places.json"), "?");
            var form = NewCompany(world);
            // found false makes PickAddress expect an empty suggestion list. The form must still
            // be the page on top.
            Assert.False(PickAddress(world, "listPro", false));
            Assert.Same(form, world.Top<NewCompanyPageModel>());
        }

        /// <summary>
        /// Four cases: on each form, an email with no dot after the @, or a name left blank. The
        /// message is the body of the Erreur alert the save must show.
        /// </summary>
        [Theory]
        [InlineData("company", "contact@exemple", "Test", "L'email n'est pas au bon format. Merci de corriger")]
        [InlineData("company", "contact@exemple.fr", " ", "Il faut qu'à minima le champs Société soit rempli")]
        [InlineData("contact", "alice@exemple", "Test", "L'email n'est pas au bon format. Merci de corriger")]
        [InlineData("contact", "", " ", "Il faut qu'à minima le nom ou le prénom soit rempli")]
        public void SaveRefusesABadEmailOrAMissingNameAndSavesNothing(string form, string email, string name, string message)
        {
            using var world = new AppWorld();
            Command save;
            if (form == "company")
            {
                var company = NewCompany(world);
                // Field 0 is the email. A label of a single space must count as no company name.
                world.Run(() => { company.CompanyDetails[0].Text = email; company.CompanyLabel = name; });
                save = company.SaveCommand;
            }
            else
            {
                var contact = NewPrivateContact(world);
                // NewPrivateContact sets no first name, so a blank last name leaves the contact
                // with no name at all.
                world.Run(() => { contact.Email = email; contact.Lastname = name; });
                save = contact.SaveCommand;
            }
            // The page on top is kept so the test can check that a refused save leaves the form in
            // place.
            var before = world.TopPage;
            world.Run(() => save.Execute(null));
            // Questions records the title and message joined by a space, so the alert is matched
            // as Erreur followed by the message.
            world.Until(() => world.Questions.Contains("Erreur " + message));
            Assert.Same(before, world.TopPage);
            // The backend tables keep their 5 companies and 60 contacts, so nothing was written.
            Assert.Equal(5, world.Read("Company").Count);
            Assert.Equal(60, world.Read("Contact").Count);
        }

        [Fact]
        public void CompanyDetailListsItsContactsByPagesOfFiftyAndShowsTheModifiedCompany()
        {
            using var world = new AppWorld();
            // 55 extra rows, p00 to p54, are tied to co1. That is enough to need a second page
            // after the first fifty.
            world.Write("Contact", Enumerable.Range(0, 55).Select(i => (object)new { id = $"p{i:00}", lastname = $"Zz{i:00}", companyId = "co1", companyName = "Boulangerie Dupont" }).ToArray());
            var tab = OpenTab(world, 1);
            var company = world.Until(() => tab.Companies?.FirstOrDefault(c => c.Id == "co1"));
            world.Run(() => tab.CompanySelectedCommand.Execute(company));
            // Contacts is null until loaded, and the detail is returned only after that.
            var detail = world.Until(() => world.Top<CompanyDetailPageModel>() is CompanyDetailPageModel m && m.Contacts != null ? m : null);
            var list = world.Run(() => world.TopPage.FindByName<ListView>("listview"));
            // There is a single group, Contacts, holding the first page of 50.
            Assert.Equal("Contacts", detail.Contacts.Single().Key);
            Assert.Equal(50, detail.Contacts[0].Count);

            // A row that is not the last one loads nothing; the last one of a full page loads the next page.
            var cells = world.Run(() => ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(0));
            world.Run(() => { list.SendCellAppearing(cells[10]); list.SendCellAppearing(cells[49]); });
            // The 55 written rows plus the 4 already tied to co1 make 59: 50, then 9 more. No id
            // is repeated, and IsLoadMore is off because the second page was short.
            world.Until(() => detail.Contacts[0].Count == 59);
            Assert.Equal(59, detail.Contacts[0].Select(c => c.Id).Distinct().Count());
            Assert.False(detail.IsLoadMore);

            // co1 has no mobile yet, so the icon shows and the mobile bar is hidden. The bar is
            // waited for again after a mobile is saved further down.
            Assert.True(detail.MobileIconeDisplay && !detail.MobileBarDisplay);
            // The three commands open three URIs in order. The phone loses its spaces, so 04 72 00
            // 00 01 becomes tel:0472000001. TakeLast(3).Take(2) leaves out the map URI, which is
            // checked by its town.
            world.Run(() => { detail.EmailCommand.Execute(null); detail.CallCommand.Execute(company.Phone); detail.MapCommand.Execute(null); });
            Assert.Equal(new[] { "mailto:contact@dupont.fr", "tel:0472000001" }, HostPlatform.OpenedUris.TakeLast(3).Take(2).Select(u => u.OriginalString));
            Assert.Contains("Lyon", Uri.UnescapeDataString(HostPlatform.OpenedUris.Last().OriginalString));

            // A contact row opens the contact detail, and popping the page returns to the company
            // detail.
            world.Run(() => detail.ContactDetailCommand.Execute(detail.Contacts[0][0]));
            world.Until(() => world.Top<ContactListDetailPageModel>());
            world.Run(() => world.TopPage.Navigation.PopAsync());

            world.Run(() => detail.ModifyCommand.Execute(null));
            var form = world.Until(() => world.Top<NewCompanyPageModel>() is NewCompanyPageModel m && m.CompanyDetails.Count == 10 ? m : null);
            // The company form is pushed modally, as the only modal page.
            Assert.Single(world.Run(() => world.App.MainPage.Navigation.ModalStack));
            // An update from the register keeps email, phones and web; cancelled, it changes nothing.
            string[] Kept() => world.Run(() => new[] { 0, 1, 3 }.Select(i => form.CompanyDetails[i].Text).ToArray());
            // Questions are counted from here. The search asks two: the first is answered with the
            // update button, the second with the last (cancel) button.
            var asked = world.Questions.Count;
            world.Choose = (title, buttons) => buttons.FirstOrDefault(b => b == "Modifier Boulangerie Dupont depuis openData") ?? buttons.Last();
            world.Run(() => form.CompanyCommand.Execute("Boulangerie Dupont"));
            world.Until(() => world.Questions.Count == asked + 2);
            Assert.Equal(new[] { "contact@dupont.fr", "04 72 00 00 01", "www.dupont.fr" }, Kept());
            // First throws if a question lacks a matching button, so every question here must
            // offer the update or the register's name.
            world.Choose = (title, buttons) => buttons.First(b => b.EndsWith("depuis openData") || b == "BOULANGERIE DUPONT");
            world.Run(() => form.CompanyCommand.Execute("Boulangerie Dupont"));
            // The label becomes the register's upper-case name, while the kept fields stay as they
            // were.
            world.Until(() => form.CompanyLabel == "BOULANGERIE DUPONT");
            Assert.Equal(new[] { "contact@dupont.fr", "04 72 00 00 01", "www.dupont.fr" }, Kept());
            // Field 2 is the mobile. Setting it is what turns the detail's mobile bar on.
            world.Run(() => { form.CompanyDetails[2].Text = "06 11 22 33 44"; form.SaveCommand.Execute(null); });
            // The save closes the form and leaves this same detail model on top.
            world.Until(() => world.Top<CompanyDetailPageModel>() == detail && detail.MobileBarDisplay);
            // The stored co1 has the new mobile and keeps the email it had.
            var stored = world.Run(() => new StoreManagerGen().CompanyStore.GetItemAsync("co1"));
            Assert.Equal(("06 11 22 33 44", "contact@dupont.fr"), (stored.Mobile, stored.Email));
        }

        [Fact]
        public void PrivateContactIsCreatedWithItsTagsAndPostalCode()
        {
            using var world = new AppWorld();
            var form = NewPrivateContact(world);
            // Choosing Particulier gives a non-professional form titled Nouveau contact.
            Assert.False(form.IsProfessional);
            Assert.Equal("Nouveau contact", form.Title);
            world.Run(() =>
            {
                form.Firstname = "Zoé"; form.Lastname = "Martin"; form.Email = "zoe.martin@exemple.info"; form.Mobile = "06 01 02 03 04";
                // Weight is a number but comes back from the backend row as the text 3. The
                // qualification is stored lower case, as prospect.
                form.Qualification = "Prospect"; form.Weight = 3; form.CollectSource = form.CollectSources.Single(s => s.Id == "cs2"); form.PostalCode = "69001";
            });
            // Ticks the tags on the popup and saves it; it opens again with them ticked, and a third one adds to them.
            List<string> Tick(params string[] ids)
            {
                // TagCommand opens SelectTagPage as a popup. Until waits first for the popup and
                // then for its bound model.
                world.Run(() => form.TagCommand.Execute(null));
                var popup = world.Until(() => PopupNavigation.Instance.PopupStack.LastOrDefault() as SelectTagPage);
                var tags = world.Until(() => popup.BindingContext as SelectTagPageModel);
                // The tags ticked when the popup opens are read before any tap, and returned.
                var ticked = tags.ItemSource.Where(t => t.IsSelected).Select(t => t.Tag.Id).ToList();
                world.Run(() =>
                {
                    foreach (var id in ids)
                        tags.ItemTappedCommand.Execute(tags.ItemSource.Single(t => t.Tag.Id == id));
                    tags.SavePopUpCommand.Execute(null);
                });
                return ticked;
            }
            // t1 tapped twice cancels out, leaving t2 and t4 (Salon, Newsletter). Nothing was
            // ticked before.
            Assert.Empty(Tick("t2", "t4", "t1", "t1"));
            world.Until(() => form.TagsText == "Salon, Newsletter");
            // Reopened, the popup shows t2 and t4 ticked. t1 adds VIP in front, since the text
            // follows the ids' order.
            Assert.Equal(new[] { "t2", "t4" }, Tick("t1"));
            world.Until(() => form.TagsText == "VIP, Salon, Newsletter");

            world.Run(() => form.SaveCommand.Execute(null));
            world.Until(() => world.Top<ContactListTab2PageModel>());
            var row = world.Read("Contact").Single(c => (string)c["lastname"] == "Martin");
            // The row comes from the backend's Contact table. Tags are stored sorted with a
            // trailing comma (t1,t2,t4,), userId is the signed-in u1, and companyId is null for a
            // private contact.
            Assert.Equal(new[] { "Zoé", "zoe.martin@exemple.info", "06 01 02 03 04", "69001", "prospect", "3", "cs2", "t1,t2,t4,", "u1", null },
                new[] { "firstname", "email", "mobile", "zipCode", "qualification", "weight", "collectSourceId", "tags", "userId", "companyId" }.Select(k => (string)row[k]));
        }

        [Fact]
        public void ProfessionalContactIsModifiedFromItsDetailAndComesBackToIt()
        {
            using var world = new AppWorld();
            var tab = OpenTab(world, 0);
            // c01 is the sample's Alice Durand, a professional contact of Boulangerie Dupont.
            var alice = world.Until(() => tab.Contacts?.FirstOrDefault(c => c.Id == "c01"));
            world.Run(() => tab.SelectedCommand.Execute(alice));
            var detail = world.Until(() => world.Top<ContactListDetailPageModel>());
            world.Run(() => detail.ModifyCommand.Execute(null));
            // TagsText being set means the form has loaded the contact's tags, the last thing
            // needed before its fields are read.
            var form = world.Until(() => world.Top<NewContactPageModel>() is NewContactPageModel m && m.TagsText != null ? m : null);
            Assert.True(form.IsProfessional);
            Assert.Equal(new[] { "Alice", "Durand", "Lead", "Boulangerie Dupont", "Site web", "VIP" },
                new[] { form.Firstname, form.Lastname, form.Qualification, form.Company.Name, form.CollectSource.Name, form.TagsText });

            world.Run(() =>
            {
                // The company is changed to co2 along with the phone and qualification, then saved
                // in the same main-thread step.
                form.Company = form.Companies.Single(c => c.Id == "co2"); form.Phone = "04 72 00 00 09"; form.Qualification = "Client";
                form.SaveCommand.Execute(null);
            });
            // Saving a form opened from the contact's detail returns to that same detail model.
            world.Until(() => world.Top<ContactListDetailPageModel>() == detail);
            var stored = world.Run(() => new StoreManagerGen().ContactStore.GetItemAsync("c01"));
            // The stored contact takes co2's name and postal code, 59000. The qualification is
            // lower-cased to client, and the first name and tags (t1,) are unchanged.
            Assert.Equal(new[] { "co2", "Garage du Centre", "59000", "04 72 00 00 09", "client", "Alice", "t1," },
                new[] { stored.CompanyId, stored.CompanyName, stored.CompanyZipCode, stored.Phone, stored.Qualification, stored.Firstname, stored.Tags });
            // The open detail shows the new company without being reopened.
            Assert.Equal("Garage du Centre", detail.Contact.CompanyName);
        }
    }
}
