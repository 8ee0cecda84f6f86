/*
 * The view model behind an opportunity's detail screen. Init loads the opportunity steps as tabs
 * in display order, takes the opportunity passed in, selects the tab for its step, and copies its
 * subject, contact name, content and amount into bindable properties. The commands then act on
 * that shared Opportunity: picking a tab saves its step and broadcasts a reload, terminating marks
 * it won or lost, saves it and records a note, modify opens the edit page, and delete removes it
 * after confirmation. ReverseInit refreshes the copied fields when the edit page hands an
 * opportunity back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.Models;
using Tab = ZENRERO.Models.Tab;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Represents a view model for opportunity detail page.
    /// </summary>
    public class OpportunityDetailPageModel : BaseViewModel
    {
        private ObservableCollection<Tab> tabs;
        /// <summary>
        /// Gets or sets a list of tabs to bind with opportunity segmented control.
        /// </summary>
        public ObservableCollection<Tab> Tabs
        {
            get { return tabs; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check. A
                // new collection holding the same tabs still raises the change.
                if (Equals(tabs, value))
                {
                    return;
                }

                tabs = value;
                RaisePropertyChanged(nameof(Tabs));
            }
        }

        private int selectedIndex;
        /// <summary>
        /// Gets or sets a int for selected index.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // The field starts at 0, so the first tab is selected until a step is matched.
                if (selectedIndex == value)
                {
                    return;
                }

                selectedIndex = value;
                RaisePropertyChanged(nameof(SelectedIndex));
            }
        }

        private string header;
        /// <summary>
        /// Gets or sets a string for header.
        /// </summary>
        public string Header
        {
            get { return header; }
            set
            {
                // An ordinal comparison treats two nulls as equal, so setting null over null
                // raises nothing.
                if (string.Equals(header, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        private string detail;
        /// <summary>
        /// Gets or sets a string for detail.
        /// </summary>
        public string Detail
        {
            get { return detail; }
            set
            {
                if (string.Equals(detail, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                detail = value;
                RaisePropertyChanged(nameof(Detail));
            }
        }

        private Opportunity opportunity;
        /// <summary>
        /// Gets or sets an opportunity.
        /// </summary>
        public Opportunity Opportunity
        {
            get { return opportunity; }
            set
            {
                if (Equals(opportunity, value))
                {
                    return;
                }

                opportunity = value;
                RaisePropertyChanged(nameof(Opportunity));
            }
        }

        private string subject;
        /// <summary>
        /// Gets or sets a string for the opportunity's subject.
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set
            {
                if (string.Equals(subject, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                subject = value;
                RaisePropertyChanged(nameof(Subject));
            }
        }

        private string contactName;
        /// <summary>
        /// Gets or sets a string for the contact's name
        /// </summary>
        public string ContactName
        {
            get { return contactName; }
            set
            {
                if (string.Equals(contactName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                contactName = value;
                RaisePropertyChanged(nameof(ContactName));
            }
        }

        private string content;
        /// <summary>
        /// Gets or sets a string for the opportunity's content.
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                if (string.Equals(content, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                content = value;
                RaisePropertyChanged(nameof(Content));
            }
        }

        private long? amount;
        /// <summary>
        /// Gets or sets the entered amount for the opportunity.
        /// </summary>
        public long? Amount
        {
            get { return amount; }
            set
            {
                // Nullable comparison: null equals null, and null never equals a number, so
                // clearing the amount does notify.
                if (amount == value)
                {
                    return;
                }

                amount = value;
                // AmountNumber is derived from Amount, so its binding is told to reread as well.
                RaisePropertyChanged(nameof(AmountNumber));
                RaisePropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// Gets the amount as a string.
        /// </summary>
        public string AmountNumber
        {
            // A null amount and an amount of 0 both show as empty text; for example, 1500 shows as
            // "1500".
            get { return !Amount.HasValue || Amount == 0 ? string.Empty : Amount.ToString(); }
            set
            {
                // The check is against the current text, so with Amount at 0 or null, entering an
                // empty string returns here and Amount is left as it is.
                if (string.Equals(AmountNumber, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                try
                {
                    // Text that int.Parse rejects clears Amount to null. Examples are "12a", an
                    // empty string after a non-zero amount, or a number outside the int range.
                    Amount = int.Parse(value);
                }
                catch
                {
                    Amount = null;
                }
                
                // This raise covers a parse that lands on the same value. With Amount 7, typing
                // "007" parses back to 7, so the Amount setter returns early and raises nothing.
                // This line then makes the entry redisplay "7".
                RaisePropertyChanged(nameof(AmountNumber));
            }
        }

        /// <summary>
        /// Gets terminate command.
        /// </summary>
        public Command TerminateCommand => new Command<string>(async obj =>
        {
            var terminateQuestion = await CoreMethods.DisplayAlert(
                "Confirmation",
                "Etes vous sur de vouloir terminer cette opportunité ?",
                "Oui",
                "Non");
            if (terminateQuestion)
            {
                // The command parameter chooses the outcome. Any string other than "won" or "lost"
                // leaves the state as it was.
                if (obj == "won")
                {
                    Opportunity.State = State.won.ToString();
                }

                if (obj == "lost")
                {
                    Opportunity.State = State.lost.ToString();
                }

                // The closing time is local time, and the amount currently entered on the page is
                // written back before the save.
                Opportunity.DoneAt = System.DateTime.Now;
                Opportunity.Amount = Amount;
                // The step of the currently selected tab is saved with the closing; with no
                // steps there is no tab, and no step.
                Opportunity.OpportunityStepId = Tabs.ElementAtOrDefault(SelectedIndex)?.OpportunityStepId;
                Opportunity.OpportunityStepName = Tabs.ElementAtOrDefault(SelectedIndex)?.OpportunityStepName;
                // The note is written only when the update reports success. The page is popped at
                // the end either way.
                if (await StoreManager.OpportunityStore.UpdateAsync(Opportunity))
                {
                    // This is the French label for the state. It stays empty if the state is
                    // neither won nor lost.
                    var state = string.Empty;
                    if (Opportunity.State == State.lost.ToString())
					{
						state = "Perdue";
					}
					if (Opportunity.State == State.won.ToString())
					{
						state = "Gagnée";
					}

					// Creation d'une note en fonction de l'opportunité
					var note = new Note();
					note.Kind = "opportunity";
					note.ContactId = Opportunity.ContactId;
					note.UserId = Opportunity.UserId;
					
					note.DoneAt = Opportunity.DoneAt;
					note.ReferenceId = Opportunity.Id;
					note.DatabaseInsertAt = System.DateTime.Now;

					// The note content is an HTML fragment built in order: bold subject line,
					// amount with a euro sign, state label line, then the opportunity content. For
					// example, subject "Deal", amount 500, won and content "x" give
					// "<b>Deal</b><br />500 € Gagnée<br />x".
					note.Content = string.IsNullOrEmpty(Opportunity.Subject) ? "" : $"<b>{ Opportunity.Subject }</b><br />";
					note.Content += Opportunity.Amount.HasValue ? $"{ Opportunity.Amount } € " : "";
					note.Content += Opportunity.State != null ? $"{ state }<br />" : "";
					note.Content += Opportunity.Content != null ? Opportunity.Content : "";

					note.ContentHasRgpdData = Opportunity.ContentHasRgpdData;

					await StoreManager.NoteStore.InsertAsync(note, false);
                }

                // The closed opportunity is handed back to the previous page model.
                await CoreMethods.PopPageModel(Opportunity, false, true);
                return;
            }
           
        });

        /// <summary>
        /// Gets modify command.
        /// </summary>
        public Command ModifyCommand => new Command(async () =>
        {
            // The same Opportunity instance goes to the edit page. Whatever that page returns
            // arrives in ReverseInit.
            await CoreMethods.PushPageModel<NewOpportunityPageModel>(Opportunity, true, true);
        });

        /// <summary>
        /// Gets save index command.
        /// </summary>
        public Command SaveSelectedIndexCommand => new Command<int>(async obj =>
        {
            // The parameter is the newly chosen tab index. Its step is stored on the opportunity
            // before the save.
            SelectedIndex = obj;
            Opportunity.OpportunityStepId = Tabs[SelectedIndex].OpportunityStepId;
            Opportunity.OpportunityStepName = Tabs[SelectedIndex].OpportunityStepName;
            await StoreManager.OpportunityStore.UpdateAsync(Opportunity);
            // The reload message carries the selected index and is sent only after the update has
            // been awaited.
            MessagingCenter.Send(this, "ReloadOpportunities", SelectedIndex);
        });

        /// <summary>
        /// Gets delete command.
        /// </summary>
        public Command DeleteCommand => new Command(async () =>
        {
            // Nothing is removed unless the user confirms.
            var deleteQuestion = await CoreMethods.DisplayAlert("Supprimer", "Etes vous sur de vouloir supprimer cette opportunité ?", "Oui", "Non");
            if (deleteQuestion)
            {
                await StoreManager.OpportunityStore.RemoveAsync(Opportunity);
                // The page is popped with null once the deletion is confirmed.
                await CoreMethods.PopPageModel(null, false, true);
            }
        });
        
        /// <inheritdoc />
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            // Both an existing opportunity and a returned Opportunity are required. A null or
            // other return value leaves the page unchanged, and the selected tab is not recomputed
            // here.
            if (Opportunity != null && returnedData is Opportunity)
            {
                Opportunity = (Opportunity)returnedData;
                Subject = Opportunity.Subject;
                ContactName = Opportunity.ContactName;
                Content = Opportunity.Content;
                Amount = Opportunity.Amount;
            }
        }

        /// <inheritdoc />
        public override async void Init(object initData)
        {
            // Init is async void, so the page can appear while GetTabs is still awaited. Until
            // then Tabs stays null, and ViewIsAppearing checks for that.
            base.Init(initData);

            // No steps give no tabs.
            Tabs = new ObservableCollection<Tab>(await GetTabs() ?? new List<Tab>());
            if (initData is Opportunity)
            {
                Opportunity = (Opportunity)initData;
                // The view may have appeared before the steps came, so the tab is chosen here too.
                SelectedIndex = System.Math.Max(0, Tabs.ToList().FindIndex(x => x.OpportunityStepId == Opportunity.OpportunityStepId));
                // If no tab matches, for example when the step id is null or unknown, FindIndex
                // gives -1. Max then turns that into 0, the first tab.
                Subject = Opportunity.Subject;
                ContactName = Opportunity.ContactName;
                Content = Opportunity.Content;
                Amount = Opportunity.Amount;
            }
        }

        /// <inheritdoc />
        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Until Init has loaded the tabs and the opportunity there is nothing to select.
            if (Tabs == null || Opportunity == null)
            {
                return;
            }

            // The first tab with a matching step wins. If none matches, SelectedIndex keeps its
            // value, whereas Init falls back to 0.
            for (var i = 0; i < Tabs.Count; i++)
            {
                if (Opportunity.OpportunityStepId == Tabs[i].OpportunityStepId)
                {
                    SelectedIndex = i;
                    break;
                }
            }
        }

        private async Task<List<Tab>> GetTabs()
        {
            // GetTabs returns null when the store gives null or no steps. Init turns that into an
            // empty collection.
            var steps = await StoreManager.OpportunityStepStore.GetItemsAsync();
            if (steps != null && steps.Any())
            {
                // Steps are ordered by ascending DisplayOrder. OrderBy is stable, so steps with
                // equal order keep the store's order.
                steps = steps.OrderBy(x => x.DisplayOrder);
                var tabs = new List<Tab>();
                foreach (var item in steps)
                {
                    // Each tab carries only the step's name and id. Those two values are what the
                    // commands copy onto the opportunity.
                    tabs.Add(new Tab{ OpportunityStepName = item.Name, OpportunityStepId = item.Id });
                }

                return tabs;
            }

            return null;
        }
    }
}
