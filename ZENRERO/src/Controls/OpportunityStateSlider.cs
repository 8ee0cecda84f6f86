/*
 * Horizontal scrolling strip of text labels, one per item in Tabs, with one label highlighted by
 * SelectedIndex. Assigning Tabs rebuilds all labels through the OnPropertyChanged override and
 * then reapplies the selection. Tapping a label sets SelectedIndex, which repaints the labels and
 * scrolls the chosen one to the center. The constructor builds Container and scrollview, which
 * every later call relies on.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using ZENRERO.Models;
using Xamarin.Forms;

namespace ZENRERO.Controls
{
    public class OpportunityStateSlider : ContentView
    {
        private Color backColor = Color.White;
        public Color BackColor
        {
            get { return backColor; }
            set
            {
                if (backColor == value) return;
                backColor = value;
                OnPropertyChanged(nameof(BackColor));
            }
        }

        private Color selectedTextColor = Color.White;
        public Color SelectedTextColor
        {
            get { return selectedTextColor; }
            set
            {
                if (selectedTextColor == value) return;
                selectedTextColor = value;
                OnPropertyChanged(nameof(SelectedTextColor));
            }
        }

        private Color textColor = Color.FromHex("d9d9d9");
        public Color TextColor
        {
            get { return textColor; }
            set
            {
                if (textColor == value) return;
                textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        /// <summary>
        /// The setter skips equal values, so reassigning the same collection does not rebuild the
        /// labels.
        /// </summary>
        public IEnumerable Tabs
        {
            get => (IEnumerable)GetValue(TabsProperty);
            set
            {
                if (Equals(Tabs, value)) return;
                SetValue(TabsProperty, value);
                OnPropertyChanged(nameof(Tabs));
            }
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set
            {
                // An unchanged index returns here, so tapping the already selected tab neither
                // repaints nor scrolls.
                if (SelectedIndex == value) return;
                SetValue(SelectedIndexProperty, value);
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        /// <summary>
        /// Holds only labels made by GenerateTab, so a label's position here is its tab index.
        /// </summary>
        public StackLayout Container;
        public ScrollView scrollview;
        /// <summary>
        /// One recognizer is shared by every label; the handler tells the labels apart by sender.
        /// </summary>
        TapGestureRecognizer tap_tabgesture = new TapGestureRecognizer();

        public static readonly BindableProperty TabsProperty = BindableProperty.Create(nameof(Tabs), typeof(IEnumerable), typeof(TabSlider), null);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabSlider), 0);

        public OpportunityStateSlider()
        {
            InitView();
        }

        /// <summary>
        /// Called from OnPropertyChanged with null arguments, which are ignored.
        /// </summary>
        void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A null Tabs returns before clearing, leaving the current labels in place.
            if (Tabs == null) return;

            Container.Children.Clear();

            // Each item is cast to Tab, so an item of another type throws InvalidCastException.
            foreach (Tab tab in Tabs)
            {
                Container.Children.Add(GenerateTab(tab.OpportunityStepName));
            }

            // SelectedIndex is kept across rebuilds and reapplied to the new labels.
            SelectTab();
        }

        void InitView()
        {
            Container = new StackLayout()
            {
                Spacing = 0,
                Margin = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            tap_tabgesture.Tapped += (object sender, EventArgs e) =>
            {
                Label element = sender as Label;
                // For a tap on the third label, IndexOf gives 2, and setting SelectedIndex to 2
                // runs SelectTab through OnPropertyChanged.
                if (Container.Children.Contains(element))
                {
                    int index = Container.Children.IndexOf(element);
                    SelectedIndex = index;
                }
            };

            // BackColor is read once here, when the constructor builds the view.
            scrollview = new ScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                BackgroundColor = BackColor,
                Content = Container,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Margin = 0,
            };

            Content = scrollview;
        }

        Label GenerateTab(string name)
        {
            // New labels use the current TextColor; SelectTab recolors the selected one
            // afterwards.
            return new Label()
            {
                FontSize = 14,
                FontAttributes = FontAttributes.None,
                FontFamily = "SFUIText-Regular",
                Text = name,
                TextColor = TextColor,
                Margin = new Thickness(10, 0),
                GestureRecognizers =
                {
                    tap_tabgesture
                }
            };
        }

        void SelectTab()
        {
            // With no labels, there is nothing to reset, highlight or scroll to.
            if (Container.Children.Count == 0) return;

            // All labels are first reset to TextColor on white, so only one label stays
            // highlighted after a change.
            foreach (Label child in Container.Children)
            {
                child.TextColor = TextColor;
                child.BackgroundColor = Color.White;
            }

            // Only an index between 0 and Count - 1 is highlighted, so with three tabs 0, 1 or 2;
            // any other (-1, or one past a shorter Tabs) leaves every label plain.
            var selectedElement = SelectedIndex >= 0 && SelectedIndex < Container.Children.Count ? (Label)Container.Children[SelectedIndex] : null;
            if (selectedElement != null)
            {
                selectedElement.TextColor = SelectedTextColor;
                selectedElement.BackgroundColor = Color.Red;
                // The scroll is started without being awaited, so SelectTab returns before the
                // animation ends.
                scrollview.ScrollToAsync(selectedElement, ScrollToPosition.Center, true);
            }
        }

        /// <summary>
        /// Both the property setters and SetValue raise change notifications that are routed
        /// through here.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // A new Tabs value rebuilds every label.
                case nameof(Tabs):
                    Tabs_CollectionChanged(null, null);
                    break;
                // A new index only repaints the existing labels.
                case nameof(SelectedIndex):
                    SelectTab();
                    break;
            }
        }
    }
}
