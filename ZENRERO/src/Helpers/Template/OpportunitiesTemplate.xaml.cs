/*
 * Defines a compiled-XAML list cell with a bindable BaseContext value, so a binding can hand each
 * cell an object beyond its own item.
 */
using ZENRERO.Converter;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace ZENRERO.Helpers.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpportunitiesTemplate : ViewCell
    {
        /// <summary>
        /// Registered one-way with a null default, so OnParentContextPropertyChanged runs after
        /// each change to the value.
        /// </summary>
        public static readonly BindableProperty BaseContextProperty = BindableProperty.Create(nameof(BaseContext), typeof(object), typeof(OpportunitiesTemplate),null, BindingMode.OneWay, null, OnParentContextPropertyChanged);
        public object BaseContext
        {
            get { return GetValue(BaseContextProperty); }
            set
            {
                // Equal values return early, so no PropertyChanged is raised for them.
                if (object.Equals(BaseContext, value)) return;
                SetValue(BaseContextProperty, value);
                OnPropertyChanged("BaseContext");
            }
        }
        public OpportunitiesTemplate()
        {
            InitializeComponent();
        }

        static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null new values are not passed on to the setter.
            if (
                newValue != oldValue
                 && newValue != null
                )
            {
                (bindable as OpportunitiesTemplate).BaseContext = newValue;
            }
        }

    }
}
