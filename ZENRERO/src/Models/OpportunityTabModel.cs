/*
 * Holds a tab's header, detail text and contact list for data binding, raising PropertyChanged
 * only when a value actually changes. ShowFooter is computed on demand, so the ItemSource setter
 * also announces it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ZENRERO.Models
{
	public class OpportunityTabModel : INotifyPropertyChanged
	{
		private string header;
		public string Header
		{
			get => header;
			set
			{
				if (string.Equals(header, value, StringComparison.Ordinal))
				{
					return;
				}

				header = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Header)));
			}
		}

		private string detail;
		public string Detail
		{
			get => detail;
			set
			{
				if (string.Equals(detail, value, StringComparison.Ordinal))
				{
					return;
				}

				detail = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Detail)));
			}
		}

		/// <summary>
		/// True only for a non-null, empty list; a null list shows no footer. It is re-announced
		/// only when ItemSource is reassigned.
		/// </summary>
		public bool ShowFooter => ItemSource != null && !ItemSource.Any();

		private ObservableCollection<OpportunityContacts> itemSource;
		public ObservableCollection<OpportunityContacts> ItemSource
		{
			get => itemSource;
			set
			{
				// Static Equals compares the collection references here, so assigning the same
				// instance raises nothing.
				if (Equals(itemSource, value))
				{
					return;
				}

				itemSource = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowFooter)));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ItemSource)));
			}
		}

		#region INotifyPropertyChanged

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			this.PropertyChanged?.Invoke(this, eventArgs);
		}

		#endregion
	}
}
