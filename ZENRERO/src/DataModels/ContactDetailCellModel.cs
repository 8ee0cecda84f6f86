/*
 * Pairs a cell type with a data object and a tag colour string for one contact detail cell, and
 * each setter raises PropertyChanged only when it stores a new value.
 */
using System;
using System.ComponentModel;
using ZENRERO.Models;

namespace ZENRERO.DataModels
{
    public class ContactDetailCellModel : INotifyPropertyChanged
    {
        private object model;
        /// <summary>
        /// Every new cell starts with this hex colour string, since the constructor does not set
        /// TagColor.
        /// </summary>
        private string tagColor = "#F5A623";
        private ContactDetailCellModelType cellModelType;

        public ContactDetailCellModel(ContactDetailCellModelType type, BaseDataObject model)
        {
            CellModelType = type;
            Model = model;
        }

        /// <summary>
        /// Typed as object, so although the constructor takes a BaseDataObject, later assignments
        /// may store any value; changes are detected with object.Equals.
        /// </summary>
        public object Model
        {
            get { return model; }
            set
            {
                if (Equals(model, value)) return;
                model = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Model)));
            }
        }

        public ContactDetailCellModelType CellModelType
        {
            get { return cellModelType; }
            set
            {
                // Enum values compare by value, so assigning the current type returns without
                // notifying.
                if (cellModelType == value) return;
                cellModelType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CellModelType)));
            }
        }

        public string TagColor
        {
            get { return tagColor; }
            set
            {
                if (string.Equals(tagColor, value, StringComparison.Ordinal)) return;
                tagColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TagColor)));
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged == null) return;

            PropertyChanged(this, eventArgs);
        }
    }
}
