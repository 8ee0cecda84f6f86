using System;
using Xamarin.Forms;

namespace ZENRERO.Controls
{
    /// <summary>
    /// DatePicker whose NullableDate is null until a date is set or picked; a picked date is copied
    /// into NullableDate, and a non-null NullableDate moves the picker's Date.
    /// </summary>
    public class NullableDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
            nameof(NullableDate),
            typeof(DateTime?),
            typeof(NullableDatePicker),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnNullableDateChanged);

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public NullableDatePicker()
        {
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }

        static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is DateTime date)
                ((NullableDatePicker)bindable).Date = date;
        }
    }
}
