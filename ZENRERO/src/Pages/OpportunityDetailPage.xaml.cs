/*
 * Each time the page appears, it builds a segmented tab bar from the page model's Tabs and puts it
 * in the stk container. The tab whose step id matches the opportunity's current step is
 * preselected. When the user picks a different segment, the new index is passed to the model's
 * SaveSelectedIndexCommand.
 */
using System.Threading.Tasks;
using ZENRERO.ViewModels;
using SegmentedControl.FormsPlugin.Abstractions;
using Xamarin.Forms;

namespace ZENRERO.Pages
{
    public partial class OpportunityDetailPage : BasePage
    {
        Color grey = Color.FromHex("#9b9b9b");
        Color red = Color.FromHex("ff6565");

		public OpportunityDetailPage() => InitializeComponent();

        /// <summary>
        /// Because this override is async void, the framework continues once the first await is
        /// reached, so the tab bar is built after the half-second delay.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

			var segControl = new SegmentedControl.FormsPlugin.Abstractions.SegmentedControl()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 35,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                TintColor = Color.FromHex("FF6565"),
                SelectedTextColor = Color.White,
            };

            segControl.Children.Clear();
            await Task.Delay(500);
            // Each appearance builds a new control, so the previous one is removed first to avoid
            // stacking duplicate tab bars; after the wait, so that two appearances close together
            // leave one.
            stk.Children.Clear();


			// If the binding context is not the expected model, or Tabs is null, an empty control
			// is still added.
			if (BindingContext is OpportunityDetailPageModel && (BindingContext as OpportunityDetailPageModel).Tabs != null)
			{
                for (int z = 0; z < (BindingContext as OpportunityDetailPageModel).Tabs.Count; z++)
                {
                    segControl.Children.Add(new SegmentedControl.FormsPlugin.Abstractions.SegmentedControlOption
                    {
                        Text = (BindingContext as OpportunityDetailPageModel).Tabs[z].OpportunityStepName,
                        ClassId = (BindingContext as OpportunityDetailPageModel).Tabs[z].OpportunityStepId,
                        Margin = new Thickness(10, 0),
						HeightRequest = 40
                    });
                    // Opportunity is read on every pass, so it must be set whenever Tabs is. With
                    // step ids A, B and C and a current step of B, segment 1 is selected.
                    if ((BindingContext as OpportunityDetailPageModel).Tabs[z].OpportunityStepId == (BindingContext as OpportunityDetailPageModel).Opportunity.OpportunityStepId)
					{
                        segControl.SelectedSegment = z;
					}

				}

            }
            // The handler is attached only after the initial selection is set, so preselecting the
            // current step does not trigger a save.
            segControl.ValueChanged += SegControl_ValueChanged;
            stk.Children.Add(segControl);
        }

        void SegControl_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
			// Skips the command when the new index already equals the model's SelectedIndex.
			if (BindingContext is OpportunityDetailPageModel && (BindingContext as OpportunityDetailPageModel).SelectedIndex != e.NewValue)
            {
				(BindingContext as OpportunityDetailPageModel).SaveSelectedIndexCommand.Execute(e.NewValue);
            }
        }

	}
}
