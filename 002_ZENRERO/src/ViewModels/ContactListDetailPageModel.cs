using System.Collections.Generic;
using ZENRERO.Models.DataObjects;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Contact detail screen, opened with the Contact to show. Only what the page's code needs for
    /// now; the screen's commands and lists come with the contact-detail work.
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

        public override void Init(object initData)
        {
            base.Init(initData);
            Contact = initData as Contact;
        }
    }
}
