/*
 * Renders the bound page model's tags as a row of styled buttons and keeps that row in step with
 * the model. When the binding context becomes a ContactListDetailPageModel, the page subscribes to
 * its property changes and draws any tags already present. Later "TagsCollection" notifications
 * redraw the row.
 */
using System.Collections.Generic;
using System.Linq;
using ZENRERO.Models.DataObjects;
using ZENRERO.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENRERO.ViewModels;

namespace ZENRERO.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListDetailPage : BasePage
    {
        public ContactListDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The add button is made visible each time the page appears.
            btAdd.IsVisible = true;
        }

        private void AddTags(List<Tag> list)
        {            
            // Clearing first means repeated calls replace the buttons instead of adding
            // duplicates.
            tagContainer.Children.Clear();
            foreach (var item in list)
            {
                var btTag = new Button()
                {
                    Text = item.Name,
                    Padding = new Thickness(8, 0),
                    TextColor = Color.FromHex("656565"),
                    FontFamily = "SFUIDisplay-Regular",
                    FontSize = 12,
                    HeightRequest = 17,
                    CornerRadius = 2,
                    BackgroundColor = Color.FromHex("e9e9e9"),                    
                };
                tagContainer.Children.Add(btTag);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as ContactListDetailPageModel;
            if (context == null)
                return;

            // Subscribing here lets later changes to TagsCollection trigger a redraw.
            context.PropertyChanged += Main_Context_PropertyChanged;

            if(context.TagsCollection != null && context.TagsCollection.Any())
            {
                AddTags(context.TagsCollection);
            } 
        }


        private void Main_Context_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only this property name, compared as a literal string, leads to a redraw.
            if (e.PropertyName == "TagsCollection")
            {
                var context = BindingContext as ContactListDetailPageModel;
                // A null or empty collection skips AddTags, so the buttons already drawn stay in
                // place.
                if (context != null && context.TagsCollection != null && context.TagsCollection.Any())
                {
                    AddTags(context.TagsCollection);
                }
            }
        }
    }
}
