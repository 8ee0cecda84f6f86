/*
 * Reads the localised strings the code needs from the embedded resource table, with one
 * ResourceManager shared by every property.
 */
using System.Resources;

namespace ZENRERO.Resources
{
    /// <summary>
    /// Strongly typed access to AppResources.resx (embedded as ZENRERO.Resources.AppResources) for
    /// the keys the code reads; the XAML reads its keys through TranslateExtension.
    /// </summary>
    public static class AppResources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name. Lookups use the current UI
        /// culture and fall back to the neutral resource.
        /// </summary>
        static readonly ResourceManager ResourceManager =
            new ResourceManager("ZENRERO.Resources.AppResources", typeof(AppResources).Assembly);

        /// <summary>
        /// Each property reads anew on every access, so a change of UI culture shows on the next
        /// read; a key absent from the table gives null.
        /// </summary>
        public static string Alert => ResourceManager.GetString("Alert");
        public static string AppSyncing => ResourceManager.GetString("AppSyncing");
        public static string Company => ResourceManager.GetString("Company");
        public static string CreatingCompany => ResourceManager.GetString("CreatingCompany");
        public static string EnterAllDetails => ResourceManager.GetString("EnterAllDetails");
        public static string Error => ResourceManager.GetString("Error");
        public static string LoginError => ResourceManager.GetString("LoginError");
        public static string LoginSyncPhrase1 => ResourceManager.GetString("LoginSyncPhrase1");
        public static string New => ResourceManager.GetString("New");
        public static string NotEntertainRequest => ResourceManager.GetString("NotEntertainRequest");
        public static string Ok => ResourceManager.GetString("Ok");
        public static string ResultsContact => ResourceManager.GetString("ResultsContact");
        public static string UpdatingCompany => ResourceManager.GetString("UpdatingCompany");
    }
}
