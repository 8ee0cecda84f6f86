/*
 * A list cell with a bindable BaseContext that lets its XAML reach an object outside the cell's
 * own item; the change callback pushes non-null values back through the property setter.
 */
using ZENRERO.Converter;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityTemplate : ViewCell
    {
        public static readonly BindableProperty BaseContextProperty = BindableProperty.Create(nameof(BaseContext), typeof(object), typeof(ActivityTemplate), null, BindingMode.OneWay, null, OnParentContextPropertyChanged);

        public object BaseContext
        {
            get { return GetValue(BaseContextProperty); }
            set
            {
                // The SetValue below fires the change callback, which calls this setter again with
                // the same value; this equality check returns early and ends that re-entry.
                if (object.Equals(BaseContext, value))
                    return;

                SetValue(BaseContextProperty, value);
                OnPropertyChanged(nameof(BaseContext));
            }
        }

        public ActivityTemplate()
        {
            InitializeComponent();
        }

        static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null values are skipped here, so clearing the property never re-enters the setter.
            if (newValue != oldValue && newValue != null)
                ((ActivityTemplate)bindable).BaseContext = newValue;
        }
    }
}
