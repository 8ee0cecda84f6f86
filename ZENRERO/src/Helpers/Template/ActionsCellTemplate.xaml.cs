/*
 * A list cell carrying an extra bindable object, BaseContext, beside its own item binding; writes
 * from code or a binding land in the same store, and the change callback routes back through the
 * guarded setter.
 */
using FreshMvvm;
using ZENRERO.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionsCellTemplate : ViewCell
    {
        /// <summary>
        /// Starts as null; every stored change runs OnParentContextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty BaseContextProperty =
            BindableProperty.Create(
                "BaseContext",
                typeof(object),
                typeof(ActionsCellTemplate),
                null,
                propertyChanged: OnParentContextPropertyChanged);

        public object BaseContext
        {
            get { return GetValue(BaseContextProperty); }
            set
            {
                // Returns early on an equal value, so the callback's reassignment stops here
                // instead of recursing.
                if (Equals(BaseContext, value)) return;
                SetValue(BaseContextProperty, value);
                OnPropertyChanged(nameof(BaseContext));
            }
        }

        public ActionsCellTemplate()
        {
            InitializeComponent();
        }

        static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Skips null and same-reference values; the store already holds newValue by this
            // point.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as ActionsCellTemplate).BaseContext = newValue;
            }
        }
    }
}
