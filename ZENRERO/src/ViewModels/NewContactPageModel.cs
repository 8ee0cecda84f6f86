/*
 * Binds a contact form. Init unpacks the tuple and takes the given Contact or a fresh one owned by
 * Settings.UserId. It copies the contact's fields into the bindable properties, then awaits the
 * company, collect-source and tag lists to resolve stored ids into selected objects and names.
 * SaveCommand checks the email format and that a name is filled, writes the properties back onto
 * the same Contact, and inserts or updates it by isNew before popping with it. Tags are kept as a
 * comma-joined id string. TagCommand replaces that string from a popup, and ShowTags turns it into
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ZENRERO.DataModels;
using ZENRERO.Helpers;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Models;
using ZENRERO.Models.DataObjects;
using ZENRERO.Resources;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Contact form, pushed with a Tuple&lt;bool, bool, object&gt;: Item1 a professional contact
    /// (who belongs to a company), Item2 a new contact, Item3 the Contact to modify. Save returns
    /// the contact to the previous page model; Back returns nothing.
    /// </summary>
    public class NewContactPageModel : BaseViewModel
    {
        /// <summary>
        /// Save writes into this instance before the store call and pops with it, so a Contact
        /// passed in as Item3 carries the edits.
        /// </summary>
        Contact contact;
        /// <summary>
        /// Picks InsertAsync over UpdateAsync in Save, and in Init the title and the "lead" default
        /// qualification.
        /// </summary>
        bool isNew;

        bool isProfessional;
        public bool IsProfessional { get => isProfessional; set { if (isProfessional == value) return; isProfessional = value; RaisePropertyChanged(nameof(IsProfessional)); } }

        string firstname;
        public string Firstname { get => firstname; set { if (string.Equals(firstname, value)) return; firstname = value; RaisePropertyChanged(nameof(Firstname)); } }

        string lastname;
        public string Lastname { get => lastname; set { if (string.Equals(lastname, value)) return; lastname = value; RaisePropertyChanged(nameof(Lastname)); } }

        string email;
        public string Email { get => email; set { if (string.Equals(email, value)) return; email = value; RaisePropertyChanged(nameof(Email)); } }

        string mobile;
        public string Mobile { get => mobile; set { if (string.Equals(mobile, value)) return; mobile = value; RaisePropertyChanged(nameof(Mobile)); } }

        string phone;
        public string Phone { get => phone; set { if (string.Equals(phone, value)) return; phone = value; RaisePropertyChanged(nameof(Phone)); } }

        string postalCode;
        public string PostalCode { get => postalCode; set { if (string.Equals(postalCode, value)) return; postalCode = value; RaisePropertyChanged(nameof(PostalCode)); } }

        /// <summary>
        /// Shown with a capital; stored in lower case (ContactQualification).
        /// </summary>
        public List<string> Qualifications { get; } = Enum.GetNames(typeof(ContactQualification)).Select(x => char.ToUpper(x[0]) + x.Substring(1)).ToList();

        /// <summary>
        /// Holds the capitalised form from Qualifications, e.g. "Lead" for a stored "lead"; Save
        /// lowers it back.
        /// </summary>
        string qualification;
        public string Qualification { get => qualification; set { if (string.Equals(qualification, value)) return; qualification = value; RaisePropertyChanged(nameof(Qualification)); } }

        int weight;
        public int Weight { get => weight; set { if (weight == value) return; weight = value; RaisePropertyChanged(nameof(Weight)); } }

        List<Company> companies;
        /// <summary>
        /// Unlike the scalar setters, this one notifies even when the same list is assigned again.
        /// </summary>
        public List<Company> Companies { get => companies; set { companies = value; RaisePropertyChanged(nameof(Companies)); } }

        Company company;
        public Company Company { get => company; set { if (Equals(company, value)) return; company = value; RaisePropertyChanged(nameof(Company)); } }

        List<CollectSource> collectSources;
        public List<CollectSource> CollectSources { get => collectSources; set { collectSources = value; RaisePropertyChanged(nameof(CollectSources)); } }

        CollectSource collectSource;
        public CollectSource CollectSource { get => collectSource; set { if (Equals(collectSource, value)) return; collectSource = value; RaisePropertyChanged(nameof(CollectSource)); } }

        /// <summary>
        /// Tag ids joined by commas ("id1,id2,"), as Contact.Tags.
        /// </summary>
        string tags;

        /// <summary>
        /// Display only: the tag names joined by ", ". Save never reads it, only the tags field.
        /// </summary>
        string tagsText;
        public string TagsText { get => tagsText; set { if (string.Equals(tagsText, value)) return; tagsText = value; RaisePropertyChanged(nameof(TagsText)); } }

        /// <summary>
        /// True when the page was pushed modally (in a navigation page of the modal stack).
        /// </summary>
        bool IsModal => CurrentPage.Navigation.ModalStack.Any(x => x == CurrentPage || x == CurrentPage.Parent);

        /// <summary>
        /// Pops without data. IsModal is re-read on each tap so the pop matches how the page was
        /// pushed.
        /// </summary>
        public Command BackCommand => new Command(async () => await CoreMethods.PopPageModel(IsModal, true));

        public Command SaveCommand => new Command(async () =>
        {
            if (!string.IsNullOrEmpty(Email) && !(new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Match(Email).Success))
            {
                await CoreMethods.DisplayAlert("Erreur", "L'email n'est pas au bon format. Merci de corriger", "Ok");
                return;
            }
            // Either name alone is enough; both blank or whitespace-only is rejected. Both checks
            // run before anything is copied onto contact, so a rejected save leaves it untouched.
            if (string.IsNullOrWhiteSpace(Firstname) && string.IsNullOrWhiteSpace(Lastname))
            {
                await CoreMethods.DisplayAlert("Erreur", "Il faut qu'à minima le nom ou le prénom soit rempli", "Ok");
                return;
            }

            contact.Firstname = Firstname;
            contact.Lastname = Lastname;
            contact.Email = Email;
            contact.Mobile = Mobile;
            contact.Phone = Phone;
            contact.ZipCode = PostalCode;
            // "Lead" is stored as "lead"; no choice stores null.
            contact.Qualification = Qualification?.ToLower();
            contact.Weight = Weight;
            // With no source chosen, CollectSourceId becomes null and replaces any earlier id.
            contact.CollectSourceId = CollectSource?.Id;
            contact.Tags = tags;
            // For a non-professional contact the company fields keep whatever values they had.
            if (IsProfessional)
            {
                contact.CompanyId = Company?.Id;
                contact.CompanyName = Company?.Name;
                contact.CompanyZipCode = Company?.ZipCode;
            }

            // On a false result the page stays open, but the form's values are already on contact.
            var success = isNew ? await StoreManager.ContactStore.InsertAsync(contact, true) : await StoreManager.ContactStore.UpdateAsync(contact);
            if (success)
                await CoreMethods.PopPageModel(contact, IsModal, true);
            else
                await CoreMethods.DisplayAlert(AppResources.Error, AppResources.NotEntertainRequest, AppResources.Ok);
        });

        /// <summary>
        /// Opens the tag popup with the contact's tags ticked; its Result (null when dismissed)
        /// replaces the contact's tags.
        /// </summary>
        public Command TagCommand => new Command(async () =>
        {
            var ids = TagIds;
            // Every tag in the store becomes a row, ticked when its Id is among the current ids.
            var list = (await StoreManager.TagStore.GetItemsAsync(false, true)).Select(x => new TagListModel { Tag = x, IsSelected = ids.Contains(x.Id) }).ToList();
            var page = new SelectTagPage { BindingContext = new SelectTagPageModel(list) };
            // Awaited until the popup closes, so Result is read only after the user is done.
            await Helpers.ToastService.ShowUntilClosed(page);
            var result = ((SelectTagPageModel)page.BindingContext).Result;
            // A null Result leaves both the tags field and TagsText unchanged.
            if (result != null)
            {
                tags = result;
                await ShowTags();
            }
        });

        /// <summary>
        /// Null tags give an empty array; RemoveEmptyEntries drops the empty piece after the
        /// trailing comma, e.g. "a,b," gives ["a", "b"].
        /// </summary>
        string[] TagIds => (tags ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        async Task ShowTags()
        {
            var ids = TagIds;
            var all = await StoreManager.TagStore.GetItemsAsync(false, true);
            // Names follow the store's order, not the order of the ids; ids with no matching tag
            // are dropped.
            TagsText = string.Join(", ", all.Where(x => ids.Contains(x.Id)).Select(x => x.Name));
        }

        /// <summary>
        /// As async void, this returns to its caller at the first await, so Companies, Company,
        /// CollectSources, CollectSource and TagsText are filled afterwards and notify the view as
        /// they arrive.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            // The cast throws for anything but Tuple<bool, bool, object>; an Item3 that is not a
            // Contact, such as null, falls back to a new Contact.
            var data = (Tuple<bool, bool, object>)initData;
            IsProfessional = data.Item1;
            isNew = data.Item2;
            contact = data.Item3 as Contact ?? new Contact { UserId = Settings.UserId };
            Title = isNew ? "Nouveau contact" : "Contact";

            Firstname = contact.Firstname;
            Lastname = contact.Lastname;
            Email = contact.Email;
            Mobile = contact.Mobile;
            Phone = contact.Phone;
            PostalCode = contact.ZipCode;
            // Matches by lowering the shown names. A new contact with no qualification gets
            // "Lead"; an existing one with none stays null.
            Qualification = Qualifications.FirstOrDefault(x => x.ToLower() == (contact.Qualification ?? (isNew ? ContactQualification.lead.ToString() : null)));
            Weight = contact.Weight;
            tags = contact.Tags;

            Companies = (await StoreManager.CompanyStore.GetItemsAsync(false, true)).ToList();
            // With no matching Id, including a null CompanyId, Company stays null.
            Company = Companies.FirstOrDefault(x => x.Id == contact.CompanyId);
            CollectSources = (await StoreManager.CollectSourceStore.GetItemsAsync(false, true)).ToList();
            CollectSource = CollectSources.FirstOrDefault(x => x.Id == contact.CollectSourceId);
            // Fills TagsText from the tags string copied above.
            await ShowTags();
        }
    }
}
