/*
 * Backs a popup that lists tags for multi-selection. Tapping an entry flips its IsSelected flag.
 * Saving writes the selected tags' Id values into Result as a comma-separated string, then closes
 * every open popup through PopupNavigation. The list comes either from the constructor or from
 * PopulateList, which reads the tag store.
 */
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ZENRERO.Helpers.PopUps
{
    public class SelectTagPageModel : ViewModels.BaseViewModel
    {
        ObservableCollection<TagListModel> itemSource;

        public ObservableCollection<TagListModel> ItemSource
        {
            get { return itemSource; }
            set
            {
                // Skips the change notification when the same collection instance is assigned
                // again.
                if (Equals(itemSource, value))
                    return;
                itemSource = value;
                RaisePropertyChanged(nameof(ItemSource));
            }
        }

        /// <summary>
        /// Filled by SavePopUpCommand: with tags 3 and 7 selected, it gains "3,7," including a
        /// trailing comma. The field starts as null, and += appends to whatever it already holds.
        /// </summary>
        public string Result;

        public SelectTagPageModel()
        {
        }

        public SelectTagPageModel(List<TagListModel> tags)
        {
            ItemSource = new ObservableCollection<TagListModel>(tags);
        }


        public Command ItemTapCommand
        {
            get
            {
                // Closes all popups without touching Result.
                return new Command(async (obj) =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                });
            }
        }

        /// <summary>
        /// Command for ItemTapped Events
        /// </summary>
        public Command ItemTappedCommand
        {
            get
            {
                // Casts the tapped item to TagListModel and toggles its selection.
                return new Command((obj) =>
                {
                    ((TagListModel)obj).IsSelected = !((TagListModel)obj).IsSelected;
                });
            }
        }

        public Command SavePopUpCommand
        {
            get
            {
                return new Command(async () =>
               {
                   // Where is lazy, so the selection is read only when Any and foreach enumerate
                   // it.
                   var selectedTags = ItemSource.Where(x => x.IsSelected == true);
                   if (selectedTags != null && selectedTags.Any())
                   {
                       foreach (TagListModel item in selectedTags)
                       {
                           Result += item.Tag.Id + ",";
                       }
                   }
                   else
                   {
                       // With nothing selected, Result becomes an empty string rather than staying
                       // null.
                       Result = "";
                   }
                   await PopupNavigation.Instance.PopAllAsync();
               });
            }
        }

        private async void PopulateList()
        {
           // Because the method is async void, callers cannot await it; ItemSource is set once the
           // store returns.
           var tags = await StoreManager.TagStore.GetItemsAsync();

            if (tags != null && tags.Any())
            {
                var list = new List<TagListModel>();
                foreach (var tag in tags)
                {
                    list.Add(new TagListModel
                    {
                        Tag = tag,
                        IsSelected = false
                    });
                }
                // Every loaded tag starts unselected.
                ItemSource = new ObservableCollection<TagListModel>(list);
            }
            else
            {
                // A null or empty store result still yields an empty, non-null collection for
                // binding.
                ItemSource = new ObservableCollection<TagListModel> { };
            }
        }
    }
}
