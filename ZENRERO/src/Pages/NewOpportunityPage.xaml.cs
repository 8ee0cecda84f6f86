/*
 * Builds a segmented tab strip from the page model's Tabs each time the page appears and
 * preselects the tab whose step id matches the current opportunity's step. Picking a tab writes
 * its index back to the model's SelectedIndex. The date label shows the model's date or the date
 * chosen in the picker, and tapping the label opens the picker.
 */
using System;
using Xamarin.Forms;
using ZENRERO.Controls;
using ZENRERO.ViewModels;
using SegmentedControl.FormsPlugin.Abstractions;
using System.Threading.Tasks;

namespace ZENRERO.Pages
{
    public partial class NewOpportunityPage : BasePage
    {
        Color grey = Color.FromHex("#9b9b9b");
        Color red = Color.FromHex("ff6565");
        public NewOpportunityPage()
        {
            InitializeComponent();
            // Set once when the page is built, so earlier days cannot be chosen, and the limit
            // stays at page creation time.
            datepicker.MinimumDate = DateTime.Now;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segControl = new SegmentedControl.FormsPlugin.Abstractions.SegmentedControl
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                TintColor = Color.FromHex("FF6565"),
                SelectedTextColor = Color.White
            };

            segControl.Children.Clear();

            await Task.Delay(500);
            // OnAppearing runs each time the page is shown, so the old control is removed before a
            // new one is added; after the wait, so that two appearances close together leave one.
            stk.Children.Clear();
            // If the binding context is not this model type or has no Tabs, an empty control is
            // still added below.
            if ((BindingContext as NewOpportunityPageModel) != null && (BindingContext as NewOpportunityPageModel).Tabs != null)
            {
                for (int i = 0; i < (BindingContext as NewOpportunityPageModel).Tabs.Count; i++)
                {
                    SegmentedControl.FormsPlugin.Abstractions.SegmentedControlOption newTab = new SegmentedControl.FormsPlugin.Abstractions.SegmentedControlOption
                    {
                        Text = (BindingContext as NewOpportunityPageModel).Tabs[i].OpportunityStepName,
                        ClassId = (BindingContext as NewOpportunityPageModel).Tabs[i].OpportunityStepId,
                        Margin = new Thickness(10,0),
                        HeightRequest = 40
                    };
                    segControl.Children.Add(newTab);
                    // Tabs are added in list order, so the segment index equals the Tabs index; if
                    // several steps match, the last one wins.
                    if ((BindingContext as NewOpportunityPageModel).Opportunity != null && (BindingContext as NewOpportunityPageModel).Tabs[i].OpportunityStepId == (BindingContext as NewOpportunityPageModel).Opportunity.OpportunityStepId)
                    {
                        segControl.SelectedSegment = i;
                    }
                }
                // Any value below 1, such as a negative one, becomes 0, which leaves the first tab
                // selected.
                if (segControl.SelectedSegment < 1)
                {
                    segControl.SelectedSegment = 0;
                }
            }

            // Subscribed only after the preselection, so setting the initial segment does not
            // reach the handler and overwrite the model's SelectedIndex.
            segControl.ValueChanged += SegControl_ValueChanged;

            stk.Children.Add(segControl);
            if ((BindingContext as NewOpportunityPageModel) != null)
            {
                if ((BindingContext as NewOpportunityPageModel).Date.HasValue)
                {
                    var date = (BindingContext as NewOpportunityPageModel).Date.Value;
                    // Formats with the current culture as weekday, two-digit day and month name,
                    // with no year.
                    lbDate.Text = date.ToString("dddd, dd MMMM");
                    lbDate.TextColor = Color.Black;
                    datepicker.Date = date;
                }
            }
        }

        /// <summary>
        /// NewValue is a segment index, which maps straight to the model's Tabs list because of the
        /// order used above.
        /// </summary>
        void SegControl_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            (BindingContext as NewOpportunityPageModel).SelectedIndex = e.NewValue;
        }


        void Handle_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker opens its date dialog.
            datepicker.Focus();
        }

        void Handle_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (e != null)
            {
                // Matches the format used in OnAppearing, so both paths show the date the same
                // way.
                lbDate.Text = e.NewDate.ToString("dddd, dd MMMM");
                lbDate.TextColor = Color.Black;
            }
        }
    }

}
