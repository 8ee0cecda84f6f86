/*
 * Backs a page that either creates an opportunity or edits an existing one. Init turns the
 * opportunity steps into tabs ordered by display order, then fills the fields from an Opportunity
 * or a Contact passed in, and last loads the current user as the assigned user. ContactCommand and
 * UserCommand let the user pick a contact and a user through search popups, and each pick is kept
 * in a private field that SaveCommand reads. SaveCommand inserts a new Opportunity when none was
 * passed in, otherwise it changes the passed one in place and updates it. Either way it then pops
 * the page and returns that opportunity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZENRERO.Helpers;
using ZENRERO.Models;
using Tab = ZENRERO.Models.Tab;
using ZENRERO.Models.DataObjects;
using ZENRERO.Resources;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    public class NewOpportunityPageModel : BaseViewModel
    {
        /// <summary>
        /// Holds one tab per opportunity step. SelectedIndex points into it and decides which step
        /// id and name get saved.
        /// </summary>
        ObservableCollection<Tab> tabs;
        public ObservableCollection<Tab> Tabs
        {
            get { return tabs; }
            set
            {
                if (object.Equals(tabs, value))
                    return;
                tabs = value;
                RaisePropertyChanged(nameof(Tabs));
            }
        }

        /// <summary>
        /// An index into Tabs. When it is out of range, or Tabs is empty, ElementAtOrDefault
        /// returns null and the saved step id and name are null.
        /// </summary>
        int selectedIndex = 0;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }

        string subject;
        public string Subject
        {
            get { return subject; }
            set
            {
                if (string.Equals(subject, value, StringComparison.Ordinal))
                    return;
                subject = value;
                RaisePropertyChanged(nameof(Subject));
            }
        }

        string content;
        public string Content
        {
            get { return content; }
            set
            {
                if (string.Equals(content, value, StringComparison.Ordinal))
                    return;
                content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        /// <summary>
        /// Also raises AmountNumber, so the text bound to it refreshes when Amount is set from
        /// code, as Init and the update path do.
        /// </summary>
        long? amount;
        public long? Amount
        {
            get { return amount; }
            set
            {
                if (Nullable.Equals(amount, value))
                    return;

                amount = value;
                RaisePropertyChanged(nameof(AmountNumber));
                RaisePropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// A text view of Amount in which zero and null both show as empty text, so a stored 0
        /// displays the same as no amount. Parsing uses int, so text that is not a whole number
        /// within int range sets Amount to null. For example, "1500" gives 1500, while "15.5", ""
        /// or "abc" give null.
        /// </summary>
        public string AmountNumber
        {
            get { return Amount == 0 || Amount == null ? "" : Amount.ToString(); }
            set
            {
                if (string.Equals(AmountNumber, value, StringComparison.Ordinal))
                    return;
                try
                {
                    Amount = int.Parse(value);
                }
                catch
                {
                    Amount = null;
                }
                // Raised even when Amount did not change. For example, typing "abc" while Amount
                // is already null changes nothing in Amount, but the binding still re-reads the
                // empty text.
                RaisePropertyChanged(nameof(AmountNumber));
            }
        }

        DateTime? date;
        public DateTime? Date
        {
            get { return date; }
            set
            {
                if (Nullable.Equals(date, value))
                    return;

                date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        string header;
        public string Header
        {
            get { return header; }
            set
            {
                if (string.Equals(header, value, StringComparison.Ordinal))
                    return;
                header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        string detail;
        public string Detail
        {
            get { return detail; }
            set
            {
                if (string.Equals(detail, value, StringComparison.Ordinal))
                    return;
                detail = value;
                RaisePropertyChanged(nameof(Detail));
            }
        }

        /// <summary>
        /// Null means the page is creating an opportunity. Init sets it when an existing one is
        /// edited, and SaveCommand sets it after an insert. It is the value handed back when the
        /// page pops.
        /// </summary>
        public Opportunity Opportunity;

        /// <summary>
        /// The placeholder colour used while no contact is chosen. ContactCommand restores it when
        /// the search popup returns no contact.
        /// </summary>
        Color contactTextColor = Color.FromHex("9b9b9b");

        public Color ContactTextColor
        {
            get { return contactTextColor; }
            set
            {
                if (contactTextColor == value)
                    return;
                contactTextColor = value;
                RaisePropertyChanged(nameof(ContactTextColor));
            }
        }

        /// <summary>
        /// The placeholder text shown until a contact is picked or loaded. ContactCommand writes it
        /// back when the search returns nothing.
        /// </summary>
        string contactName = "Contact associé";

        public string ContactName
        {
            get { return contactName; }
            set
            {
                if (string.Equals(contactName, value, StringComparison.Ordinal))
                    return;
                contactName = value;
                RaisePropertyChanged(nameof(ContactName));
            }
        }

        bool isToggled;
        public bool IsToggled
        {
            get { return isToggled; }
            set
            {
                if (isToggled == value)
                    return;
                isToggled = value;

                RaisePropertyChanged(nameof(IsToggled));
            }
        }


        public Command ContactCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var contact = await ToastService.ShowSearchContact();
                    // When the search returns no contact, only the label and colour are reset. The
                    // contact field keeps any earlier pick, so a later save still uses that
                    // contact.
                    if (contact == null)
                    {
                        ContactName = "Contact associé";
                        ContactTextColor = Color.FromHex("9b9b9b");
                    }
                    else
                    {
                        ContactName = contact.Name;
                        // The pick goes into the private field, which SaveCommand reads to fill
                        // the contact id and names.
                        this.contact = contact;
                        ContactTextColor = Color.Black;
                    }
                });
            }
        }

        /// <summary>
        /// A user picked in the popup becomes the opportunity's associated user; a dismissed popup
        /// changes nothing.
        /// </summary>
        public Command UserCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var picked = await ToastService.ShowSearchUser();
                    if (picked != null)
                    {
                        user = picked;
                        UserName = picked.Name;
                    }
                });
            }
        }

        public Command BackCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel(true, true);
                });
            }
        }

        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // A blank Subject shows the alert and skips both creation and update. On every
                    // other path the loading indicator is shown first and hidden before leaving.
                    if (!string.IsNullOrWhiteSpace(Subject))
                    {
                        ToastService.ShowLoading();
                        if (Opportunity == null) // Then it's a creation
                        {
                            // A contact and a user are required only when creating. An update
                            // keeps the stored contact unless a new one was picked, and the stored
                            // user while none is known.
                            if (contact == null || user == null)
                            {
                                await CoreMethods.DisplayAlert(AppResources.Alert, AppResources.EnterAllDetails, AppResources.Ok);
                                ToastService.HideLoading();
                                return;
                            }
                            // The step is taken from the tab at SelectedIndex; with no steps there
                            // is no tab, and no step.
                            var opp = new Opportunity
                            {
                                Subject = Subject,
                                Content = Content,
                                State = State.inProgress.ToString(),
                                OpportunityStepId = Tabs?.ElementAtOrDefault(SelectedIndex)?.OpportunityStepId,
                                OpportunityStepName = Tabs?.ElementAtOrDefault(SelectedIndex)?.OpportunityStepName,
                                ReminderAt = Date,
                                ContactId = contact.Id,
                                ContactFirstname = contact.Firstname,
                                ContactLastname = contact.Lastname,
                                UserId = user.Id,
                                UserFirstname = user.Firstname,
                                UserLastname = user.Lastname,
                                DoneAt = null,
                                ContentHasRgpdData = IsToggled,
                                DatabaseInsertAt = DateTime.Now
                            };
                            // Amount is copied only when present, so a creation without an amount
                            // leaves the new object's Amount at its default.
                            if (Amount.HasValue)
                            {
                                opp.Amount = Amount.Value;
                            }

                            await StoreManager.OpportunityStore.InsertAsync(opp, true);
                            // Keeping the inserted object here makes it the value passed back by
                            // the pop at the end.
                            Opportunity = opp;
                        }
                        else // Update
                        {
                            if (contact != null)
                            {
                                Opportunity.ContactId = contact.Id;
                                Opportunity.ContactFirstname = contact.Firstname;
                                Opportunity.ContactLastname = contact.Lastname;
                            }

                            Opportunity.Subject = Subject;
                            Opportunity.Content = Content;
                            // On update, a missing amount is written as 0 rather than null. Going
                            // through the Amount setter also raises its notifications.
                            if (!Amount.HasValue)
                                Amount = 0;
                            Opportunity.Amount = Amount;
                            Opportunity.OpportunityStepId = Tabs?.ElementAtOrDefault(SelectedIndex)?.OpportunityStepId;
                            Opportunity.OpportunityStepName = Tabs?.ElementAtOrDefault(SelectedIndex)?.OpportunityStepName;
                            Opportunity.ReminderAt = Date;
                            // Init loads the current user into user, so whenever the store
                            // returned that user, an update assigns it or a later UserCommand pick
                            // instead of the stored user.
                            if (user != null)
                            {
                                Opportunity.UserId = user.Id;
                                Opportunity.UserFirstname = user.Firstname;
                                Opportunity.UserLastname = user.Lastname;
                            }
                            // An update always clears DoneAt but leaves State as it was.
                            Opportunity.DoneAt = null;
                            Opportunity.ContentHasRgpdData = IsToggled;

                            await StoreManager.OpportunityStore.UpdateAsync(Opportunity);
                        }
                        ToastService.HideLoading();
                        // Both paths end here and return the saved opportunity to the previous
                        // page model.
                        await CoreMethods.PopPageModel(Opportunity, true, true);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert(AppResources.Alert, AppResources.EnterAllDetails, AppResources.Ok);
                    }
                });
            }
        }

        public NewOpportunityPageModel()
        {
        }

        /// <summary>
        /// Init sets this to true first, and to false when an existing opportunity is passed in for
        /// editing.
        /// </summary>
        bool isContactChoiceDisplayed;

        public bool IsContactChoiceDisplayed
        {
            get { return isContactChoiceDisplayed; }
            set
            {
                if (isContactChoiceDisplayed == value)
                    return;
                isContactChoiceDisplayed = value;
                RaisePropertyChanged(nameof(IsContactChoiceDisplayed));
            }
        }

        /// <summary>
        /// The chosen contact, set by Init when a Contact is passed or by ContactCommand. It is
        /// required for creation. On update it replaces the stored contact only when it is
        /// non-null.
        /// </summary>
        Contact contact;

        string userName = "Utilisateur associé";

        public string UserName
        {
            get { return userName; }
            set
            {
                if (string.Equals(userName, value, StringComparison.Ordinal))
                    return;
                userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// The assigned user. It is set to the current user at the end of Init, or to whatever
        /// UserCommand picks.
        /// </summary>
        User user;

        /// <summary>
        /// Declared async void, so callers cannot await it and it returns at the first await. Tabs,
        /// the fields and user are filled in afterwards. Until then Tabs is null, which
        /// SaveCommand's null-conditional access tolerates, and user is null, which stops a
        /// creation at its alert.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);
            // No steps give no tabs.
            Tabs = new ObservableCollection<Tab>(await GetTabs() ?? new List<Tab>());
            IsContactChoiceDisplayed = true;
            if (initData is Opportunity)
            {
                Opportunity = (Opportunity)initData;
                // FindIndex returns -1 when the stored step is not among the tabs, or when there
                // are no tabs, and Math.Max turns that into 0, the first tab. For example, a step
                // found at position 2 gives 2, and a missing one gives 0.
                SelectedIndex = Math.Max(0, Tabs.ToList().FindIndex(x => x.OpportunityStepId == Opportunity.OpportunityStepId));
                Subject = Opportunity.Subject;
                Amount = Opportunity.Amount;
                Content = Opportunity.Content;
                IsToggled = Opportunity.ContentHasRgpdData;
                // A null reminder leaves Date at its current value, which is null for a freshly
                // created page model.
                if (Opportunity.ReminderAt.HasValue)
                {
                    Date = Opportunity.ReminderAt;
                }
                ContactName = Opportunity.ContactName;
                ContactTextColor = Color.Black;
                UserName = Opportunity.UserName;
                IsContactChoiceDisplayed = false;
            }
            // Checked independently of the Opportunity case. A Contact passed in pre-selects the
            // contact for a new opportunity and shows its name.
            if (initData is Contact)
            {
                contact = (Contact)initData;
                ContactTextColor = Color.Black;
                ContactName = contact.Name;
            }
            // Runs for every kind of initData. When the current user has a name, it replaces the
            // user name that was just shown for an edited opportunity.
            user = await StoreManager.UserStore.GetItemAsync(Settings.UserId);
            if (user != null && !string.IsNullOrEmpty(user.Name))
            {
                UserName = user.Name;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the store gives no steps, and Init turns
        /// that into an empty collection. Steps are sorted by DisplayOrder before mapping, so
        /// display orders 3, 1, 2 produce tabs for the steps ordered 1, 2, 3.
        /// </summary>
        async Task<List<Tab>> GetTabs()
        {
            var steps = await StoreManager.OpportunityStepStore.GetItemsAsync(false, false);
            if (steps != null && steps.Any())
            {
                steps = steps.OrderBy(x => x.DisplayOrder);
                var tabs = new List<Tab>();
                foreach (var step in steps)
                {
                    tabs.Add(
                        new Tab
                        {
                            OpportunityStepName = step.Name,
                            OpportunityStepId = step.Id
                        });
                }
                return tabs;
            }
            return null;
        }
    }
}
