using Xamarin.Essentials;

namespace ZENRERO.Helpers
{
    /// <summary>
    /// Values kept between runs in the device preferences: the signed-in user, the sign-in token
    /// and its expiry (Unix seconds), and the backend address. There is no default address; the
    /// platform project sets it.
    /// </summary>
    public static class Settings
    {
        public static string UserId
        {
            get => Preferences.Get(nameof(UserId), (string)null);
            set => Preferences.Set(nameof(UserId), value);
        }

        public static string AuthToken
        {
            get => Preferences.Get(nameof(AuthToken), (string)null);
            set => Preferences.Set(nameof(AuthToken), value);
        }

        public static long TokenExpiration
        {
            get => Preferences.Get(nameof(TokenExpiration), 0L);
            set => Preferences.Set(nameof(TokenExpiration), value);
        }

        public static string BackendUrl
        {
            get => Preferences.Get(nameof(BackendUrl), (string)null);
            set => Preferences.Set(nameof(BackendUrl), value);
        }
    }
}
