/*
 * Bindable pair of a step name and a step id; each setter notifies listeners only when the new
 * string differs ordinally.
 */
using System;
using System.ComponentModel;

namespace ZENRERO.Models
{
	public class Tab : INotifyPropertyChanged
	{
		private string opportunityStepName;
		public string OpportunityStepName
		{
			get => opportunityStepName;
			set
			{
				// Ordinal comparison treats case differences as changes, and two nulls as equal.
				if (string.Equals(opportunityStepName, value, StringComparison.Ordinal))
				{
					return;
				}

				opportunityStepName = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpportunityStepName)));
			}
		}

		private string opportunityStepId;
		public string OpportunityStepId
		{
			get => opportunityStepId;
			set
			{
				if (string.Equals(opportunityStepId, value, StringComparison.Ordinal))
				{
					return;
				}

				opportunityStepId = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(OpportunityStepId)));
			}
		}

		#region INotifyPropertyChanged

		/// <summary>
		/// Keeps subscribed handlers out of any serialized copy of the object.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			this.PropertyChanged?.Invoke(this, eventArgs);
		}

		#endregion
	}
}
