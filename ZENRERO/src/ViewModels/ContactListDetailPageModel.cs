using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using ZENRERO.DataModels;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Models;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Contact detail screen, opened with the Contact to show: its header (phones, address, tags),
    /// its active reminders, opportunities in progress and activity, and what can be added to it.
    /// The lists are read again each time the page appears, so a page opened from here shows its
    /// changes once closed.
    /// </summary>
    public class ContactListDetailPageModel : BaseViewModel
    {
        Contact contact;
        public Contact Contact
        {
            get => contact;
            set
            {
                if (Equals(contact, value))
                    return;
                contact = value;
                RaisePropertyChanged(nameof(Contact));
                RaisePropertyChanged(nameof(MobileIconeDisplay));
                RaisePropertyChanged(nameof(MobileBarDisplay));
            }
        }

        List<Tag> tagsCollection;
        public List<Tag> TagsCollection
        {
            get => tagsCollection;
            set
            {
                if (Equals(tagsCollection, value))
                    return;
                tagsCollection = value;
                RaisePropertyChanged(nameof(TagsCollection));
            }
        }

        ObservableCollection<ContactDetailGroup> detailSource;
        public ObservableCollection<ContactDetailGroup> DetailSource
        {
            get => detailSource;
            set
            {
                if (Equals(detailSource, value))
                    return;
                detailSource = value;
                RaisePropertyChanged(nameof(DetailSource));
            }
        }

        string address1;
        public string Address1
        {
            get => address1;
            set
            {
                if (string.Equals(address1, value, StringComparison.Ordinal))
                    return;
                address1 = value;
                RaisePropertyChanged(nameof(Address1));
            }
        }

        string address2;
        public string Address2
        {
            get => address2;
            set
            {
                if (string.Equals(address2, value, StringComparison.Ordinal))
                    return;
                address2 = value;
                RaisePropertyChanged(nameof(Address2));
            }
        }

        string tag1;
        public string Tag1
        {
            get => tag1;
            set
            {
                if (string.Equals(tag1, value, StringComparison.Ordinal))
                    return;
                tag1 = value;
                RaisePropertyChanged(nameof(Tag1));
            }
        }

        string tag2;
        public string Tag2
        {
            get => tag2;
            set
            {
                if (string.Equals(tag2, value, StringComparison.Ordinal))
                    return;
                tag2 = value;
                RaisePropertyChanged(nameof(Tag2));
            }
        }

        bool isTagMoreIconDisplayed;
        public bool IsTagMoreIconDisplayed
        {
            get => isTagMoreIconDisplayed;
            set
            {
                if (isTagMoreIconDisplayed == value)
                    return;
                isTagMoreIconDisplayed = value;
                RaisePropertyChanged(nameof(IsTagMoreIconDisplayed));
            }
        }

        bool isRestOfTagsVisible;
        public bool IsRestOfTagsVisible
        {
            get => isRestOfTagsVisible;
            set
            {
                if (isRestOfTagsVisible == value)
                    return;
                isRestOfTagsVisible = value;
                RaisePropertyChanged(nameof(IsRestOfTagsVisible));
            }
        }

        /// <summary>
        /// The phone row shows when the contact has a mobile or a phone; the bar between them only
        /// when it has both.
        /// </summary>
        public bool MobileIconeDisplay => !string.IsNullOrEmpty(Contact?.Mobile) || !string.IsNullOrEmpty(Contact?.Phone);
        public bool MobileBarDisplay => !string.IsNullOrEmpty(Contact?.Mobile) && !string.IsNullOrEmpty(Contact?.Phone);

        public override void Init(object initData)
        {
            base.Init(initData);
            Contact = initData as Contact;
        }

        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await LoadDetail();
        }

        /// <summary>
        /// The contact form returns the changed contact (possibly the object shown, changed in
        /// place), which the contacts list then replaces; a check-in, a note or an opportunity
        /// returns its own data, and the contact is read again (a check-in changes it).
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            var changed = returnedData as Contact;
            contact = changed ?? await StoreManager.ContactStore.GetItemAsync(Contact.Id) ?? Contact;
            RaisePropertyChanged(nameof(Contact));
            RaisePropertyChanged(nameof(MobileIconeDisplay));
            RaisePropertyChanged(nameof(MobileBarDisplay));
            if (changed != null)
                MessagingCenter.Send(this, "ReloadContacts", changed);
            await LoadDetail();
        }

        /// <summary>
        /// Header: the first two tags (all of them behind the "more" icon) and the address, the
        /// company's for a professional contact, else the contact's postal code. Lists: active
        /// reminders, opportunities not yet ended, and the other notes, each group with an empty
        /// cell when it has nothing.
        /// </summary>
        async Task LoadDetail()
        {
            IsLoading = true;
            var ids = (Contact.Tags ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var tags = (await StoreManager.TagStore.GetItemsAsync(false, true)).Where(x => ids.Contains(x.Id)).OrderBy(x => x.DisplayOrder).ToList();
            Tag1 = tags.ElementAtOrDefault(0)?.Name;
            Tag2 = tags.ElementAtOrDefault(1)?.Name;
            IsTagMoreIconDisplayed = tags.Count > 2;
            IsRestOfTagsVisible = false;
            TagsCollection = tags;

            var company = string.IsNullOrEmpty(Contact.CompanyId) ? null : await StoreManager.CompanyStore.GetItemAsync(Contact.CompanyId);
            var lines = (company == null ? new[] { Contact.ZipCode } : new[] { company.Street1, $"{company.ZipCode} {company.City}" })
                .Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).ToList();
            Address1 = lines.ElementAtOrDefault(0);
            Address2 = lines.ElementAtOrDefault(1);

            var reminders = await StoreManager.NoteStore.GetActiveRemindersByContactId(Contact.Id);
            var opportunities = (await StoreManager.OpportunityStore.GetOpportunitiesByContactId(Contact.Id)).Where(x => x.DoneAt == null);
            var notes = (await StoreManager.NoteStore.GetNotesByContactIdAsync(Contact.Id)).Where(x => x.ReminderAt == null || x.DoneAt != null);
            DetailSource = new ObservableCollection<ContactDetailGroup>
            {
                Group("Actions", ContactDetailCellModelType.Action, reminders),
                Group("Opportunités", ContactDetailCellModelType.Opportunity, opportunities),
                Group("Activités", ContactDetailCellModelType.Activity, notes)
            };
            IsLoading = false;
        }

        static ContactDetailGroup Group(string key, ContactDetailCellModelType type, IEnumerable<BaseDataObject> items)
        {
            var group = new ContactDetailGroup { Key = key };
            group.AddRange(items.Select(x => new ContactDetailCellModel(type, x)));
            group.Detail = group.Count.ToString();
            if (group.Count == 0)
                group.Add(new ContactDetailCellModel(ContactDetailCellModelType.Empty, null));
            return group;
        }

        public Command EmailCommand => new Command(() => Device.OpenUri(new Uri("mailto:" + Contact.Email)));

        public Command CallCommand => new Command<string>(number => Device.OpenUri(new Uri("tel:" + number.Replace(" ", ""))));

        public Command MapCommand => new Command(() => Device.OpenUri(new Uri("geo:0,0?q=" + Uri.EscapeDataString($"{Address1} {Address2}".Trim()))));

        /// <summary>
        /// Shows every tag in the wrap layout, in place of the first two.
        /// </summary>
        public Command MoreTagCommand => new Command(() =>
        {
            Tag1 = Tag2 = null;
            IsTagMoreIconDisplayed = false;
            IsRestOfTagsVisible = true;
        });

        /// <summary>
        /// Each page opened here pops modally, and with its data to ReverseInit.
        /// </summary>
        public Command AddCommand => new Command(async () =>
        {
            var choices = Contact.AllowCheckin ? new[] { "Check-in", "Note", "Opportunité" } : new[] { "Note", "Opportunité" };
            switch (await CoreMethods.DisplayActionSheet("Ajouter", "Annuler", null, choices))
            {
                case "Check-in":
                    await CoreMethods.PushPageModel<CheckInPageModel>(Contact, true);
                    break;
                case "Note":
                    await CoreMethods.PushPageModel<NewNotePageModel>(Contact, true);
                    break;
                case "Opportunité":
                    await CoreMethods.PushPageModel<NewOpportunityPageModel>(Contact, true);
                    break;
            }
        });

        /// <summary>
        /// A contact attached to a company is a professional one.
        /// </summary>
        public Command ModifyCommand => new Command(async () =>
            await CoreMethods.PushPageModel<NewContactPageModel>(new Tuple<bool, bool, object>(!string.IsNullOrEmpty(Contact.CompanyId), false, Contact)));

        public Command ModifyOpportunityCommand => new Command<Opportunity>(async opportunity =>
            await CoreMethods.PushPageModel<OpportunityDetailPageModel>(opportunity));

        public Command DeleteOpportunityCommand => new Command<Opportunity>(async opportunity =>
        {
            if (await CoreMethods.DisplayAlert("Supprimer", "Etes vous sur de vouloir supprimer cette opportunité ?", "Oui", "Non"))
            {
                await StoreManager.OpportunityStore.RemoveAsync(opportunity);
                await LoadDetail();
            }
        });

        /// <summary>
        /// Ends the opportunity as won or lost with its history note, as OpportunityDetailPageModel's
        /// TerminateCommand does, keeping its amount and step.
        /// </summary>
        public Command TerminateOpportunityCommand => new Command<Opportunity>(async opportunity =>
        {
            var choice = await CoreMethods.DisplayActionSheet("Terminer l'opportunité", "Annuler", null, "Gagnée", "Perdue");
            if (choice != "Gagnée" && choice != "Perdue")
                return;
            opportunity.State = (choice == "Gagnée" ? State.won : State.lost).ToString();
            opportunity.DoneAt = DateTime.Now;
            if (await StoreManager.OpportunityStore.UpdateAsync(opportunity))
            {
                await StoreManager.NoteStore.InsertAsync(new Note
                {
                    Kind = "opportunity",
                    ContactId = opportunity.ContactId,
                    UserId = opportunity.UserId,
                    DoneAt = opportunity.DoneAt,
                    ReferenceId = opportunity.Id,
                    DatabaseInsertAt = DateTime.Now,
                    Content = (string.IsNullOrEmpty(opportunity.Subject) ? "" : $"<b>{ opportunity.Subject }</b><br />")
                        + (opportunity.Amount.HasValue ? $"{ opportunity.Amount } € " : "") + $"{ choice }<br />" + opportunity.Content,
                    ContentHasRgpdData = opportunity.ContentHasRgpdData
                }, false);
            }
            await LoadDetail();
        });

        public Command TerminateActionCommand => new Command<Note>(async reminder =>
        {
            reminder.DoneAt = DateTime.Now;
            await StoreManager.NoteStore.UpdateAsync(reminder);
            await LoadDetail();
        });

        /// <summary>
        /// Postpones the reminder; there is no reminder form in this version.
        /// </summary>
        public Command ModifyActionCommand => new Command<Note>(async reminder =>
        {
            var days = new Dictionary<string, int> { { "Demain", 1 }, { "Dans une semaine", 7 }, { "Dans un mois", 30 } };
            var choice = await CoreMethods.DisplayActionSheet("Reporter le rappel", "Annuler", null, days.Keys.ToArray());
            if (choice == null || !days.ContainsKey(choice))
                return;
            reminder.ReminderAt = DateTime.Today.AddDays(days[choice]).Add(reminder.ReminderAt?.TimeOfDay ?? TimeSpan.Zero);
            await StoreManager.NoteStore.UpdateAsync(reminder);
            await LoadDetail();
        });

        public Command DeleteActivityCommand => new Command<Note>(async note =>
        {
            if (await CoreMethods.DisplayAlert("Supprimer", "Etes vous sur de vouloir supprimer cette note ?", "Oui", "Non"))
            {
                await StoreManager.NoteStore.RemoveAsync(note);
                await LoadDetail();
            }
        });

        public Command PopUpActivityCommand => new Command<Note>(async note =>
            await PopupNavigation.Instance.PushAsync(new NoteDetailPage(note)));
    }

    /// <summary>
    /// One group of the contact detail's list: its title (Key), the number of its items (Detail)
    /// and its cells.
    /// </summary>
    public class ContactDetailGroup : List<ContactDetailCellModel>
    {
        public string Key { get; set; }
        public string Detail { get; set; }
    }
}
