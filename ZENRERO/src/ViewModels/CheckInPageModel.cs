/*
 * Page model where the user picks a check-in type for one contact. Init takes the Contact and
 * loads the check-in types matching its qualification into Items, keeping one per name. Selecting
 * a type stores a Checkin, stamps the contact's last check-in time and writes a "checkin" Note. On
 * success it pops the page and passes the chosen type back. Both the load and the commands read
 * Contact, so Init must receive a Contact first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    public class CheckInPageModel : BaseViewModel
    {

        #region Private Variables
        ObservableCollection<CheckinType> items;
        Contact contact;
        #endregion

        #region Property Members
        public ObservableCollection<CheckinType> Items
        {
            get => items;
            set
            {
                if (object.Equals(items, value))
                    return;
                items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public Contact Contact
        {
            get => contact;
            set
            {
                if (object.Equals(contact, value))
                    return;
                contact = value;
                RaisePropertyChanged(nameof(Contact));
            }
        }

        #endregion

        #region PublicMethod/Function


        public override void Init(object initData)
        {
            base.Init(initData);
            // Only a Contact triggers loading; any other init data leaves Contact and Items unset,
            // yet ItemSelected reads Contact.Id.
            if (initData is Contact)
            {
                Contact = (Contact)initData;
                GetData();
            }
        }

        /// <summary>
        /// Init does not await this, so Items is filled only after the store query completes.
        /// </summary>
        async void GetData()
        {
            var types = await StoreManager.CheckinTypeStore.GetItemsByContactQualificationAsync(Contact.Qualification);

            // Items gets a new collection even when no types come back, so the list shows empty
            // rather than keeping earlier entries.
            Items = new ObservableCollection<CheckinType>();
            if (types != null && types.Any())
            {
                // Types sharing a name appear once, so two "Visit" types with different ids give a
                // single row.
                foreach (var item in types.DistinctBy(x => x.Name))
                    Items.Add(item);
            }
        }
        #endregion

        #region CommandMethods
        public Command BackCommand
        {
            get
            {
                // Each read of the property builds a new Command instance.
                return new Command(async () => {

                    await CoreMethods.PopPageModel(true, true);
                });
            }
        }


        public Command ItemSelected
        {
            get
            {
                return new Command
                    (async (obj) => {
                        // A null selection does nothing, so no loading indicator is shown.
                        if (obj != null)
                        {
                            ToastService.ShowLoading();
                            var checkin = new Checkin()
                            {
                                CheckinTypeId = (obj as CheckinType).Id,
                                UserId = Settings.UserId,
                                ContactId = Contact.Id,
                                DoneAt = DateTime.Now
                            };
                            var isAdded = await StoreManager.CheckinStore.InsertAsync(checkin, false);
                            if (isAdded)
                            {
                                // This takes a second DateTime.Now, so it can differ slightly from
                                // checkin.DoneAt.
                                Contact.LastCheckinAt = DateTime.Now;
                                await StoreManager.ContactStore.UpdateAsync(Contact);


                                // The note points back to the check-in through ReferenceId. Extra1
                                // holds the last check-in time as text, and Extra2 holds the type
                                // id.
                                var note = new Note
                                {
                                    Kind = "checkin",
                                    Content = (obj is CheckinType) ? "Check-in " + (obj as CheckinType).Name + " effectué" : "Check-in effectué",
                                    ContactId = Contact.Id,
                                    UserId = Settings.UserId,
                                    ReferenceId = checkin.Id,
                                    Extra1 = Contact.LastCheckinAt.ToString(),
                                    Extra2 = checkin.CheckinTypeId,
                                    DoneAt = null,
                                    DatabaseInsertAt = DateTime.Now
                                };

                                 await StoreManager.NoteStore.InsertAsync(note, false);
                            }

                        	// Loading is hidden whether or not the insert worked. On failure the
                        	// page stays open so another type can be chosen.
                        	ToastService.HideLoading();
                            if (isAdded)
                                await CoreMethods.PopPageModel(obj, true, true);
                        }

                    });
            }
        }

        #endregion
    }
}
