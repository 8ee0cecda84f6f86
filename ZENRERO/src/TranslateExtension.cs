/*
 * Lets XAML name a text key and get back the string stored under that key in this assembly's
 * AppResources resource set, looked up for the current UI culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO {
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension {
        const string ResourceId = "ZENRERO.Resources.AppResources";

        public string Text {get;set;}

        public object ProvideValue (IServiceProvider serviceProvider)
        {
            // With no key set, null is returned and no resource lookup happens.
            if (Text == null)
                return null;

            ResourceManager resmgr = new ResourceManager (ResourceId, typeof (TranslateExtension).GetTypeInfo ().Assembly);

            return resmgr.GetString (Text, CultureInfo.CurrentUICulture);
        }
    }
}
