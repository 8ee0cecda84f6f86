/*
 * Lets the user write a note for a contact passed in at initialisation, with a flag for sensitive
 * personal data, and saves it as a new note. Init stores the contact, and SaveCommand reads it
 * together with Note and IsToggled to build the Note object. SaveCommand writes the note through
 * the note store and, when the insert succeeds, pops the page and returns the note to the previous
 * page model. Without network access, the author's first and last names are first copied from the
 * local user store onto the note.
 */
using System;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    public class NewNotePageModel : BaseViewModel
    {
        string note;
        public string Note
        {
            get { return note; }
            set
            {
                // Ordinal comparison means that only an exact text change raises PropertyChanged,
                // so setting the same string again does nothing.
                if (string.Equals(note, value, StringComparison.Ordinal))
                    return;
                note = value;
                RaisePropertyChanged(nameof(Note));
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

        /// <summary>
        /// Set only from Init, and only when initData is a Contact. If the page opens without one,
        /// it stays null and SaveCommand then does nothing.
        /// </summary>
        Contact contact;

        Contact Contact
        {
            get { return contact; }
            set
            {
                if (object.Equals(contact, value))
                    return;
                contact = value;
                RaisePropertyChanged(nameof(Contact));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData is Contact)
            {
                Contact = (Contact)initData;
            }
        }

        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Blank or whitespace-only text, or no contact, makes the tap do nothing at
                    // all: no loading indicator, no alert and no navigation.
                    if (!string.IsNullOrWhiteSpace(Note) && Contact != null)
                    {
                        ToastService.ShowLoading();
                        var noteToInsert = new Note
                        {
                            ContactId = Contact.Id,
                            UserId = Settings.UserId,
                            Content = Note,
                            ContentHasRgpdData = IsToggled,
                            Kind = "note",
                            ActivityStreamDate = DateTime.Now,
                            DatabaseInsertAt = DateTime.Now
                        };
                        // Offline, the author's names are filled from the local user store before
                        // the insert. With internet access they are left unset here.
                        if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                        {
                            var user = await StoreManager.UserStore.GetItemAsync(Settings.UserId);
                            noteToInsert.UserFirstname = user.Firstname;
                            noteToInsert.UserLastname = user.Lastname;
                        }
                        var result = await StoreManager.NoteStore.InsertAsync(noteToInsert, false);
                        ToastService.HideLoading();
                        // A failed insert hides the loading indicator but keeps the page open with
                        // the typed text still in place.
                        if (result)
                        {
                            await CoreMethods.PopPageModel(noteToInsert, true, true);
                        }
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
    }
}
