using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// The background of a contact's weight button: the contact's check-in colour, with the
    /// "Check In" filter's rules (Noir, Vert, Orange, Rouge); grey when check-in is not allowed.
    /// </summary>
    public class ContactCheckInConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (GetCheckInState(value as Contact))
            {
                case CheckInState.Noir:
                    return Color.Black;
                case CheckInState.Vert:
                    return Color.FromHex("7ED321");
                case CheckInState.Orange:
                    return Color.FromHex("F5A623");
                case CheckInState.Rouge:
                    return Color.FromHex("FF6565");
                default:
                    return Color.FromHex("E9E9E9");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal enum CheckInState { None, Noir, Vert, Orange, Rouge }

        /// <summary>
        /// As ContactStore's "Check In" filter: never checked in is Noir; a check-in within the
        /// qualification's first duration (days, from the first account) is Vert, within the first
        /// plus the second Orange, older Rouge.
        /// </summary>
        internal static CheckInState GetCheckInState(Contact contact)
        {
            if (contact == null || !contact.AllowCheckin)
                return CheckInState.None;
            if (contact.LastCheckinAt == null)
                return CheckInState.Noir;

            var account = GetAccount();
            int first, second;
            switch (contact.Qualification)
            {
                case "lead":
                    first = account?.FirstCheckinLeadDuration ?? 0;
                    second = account?.SecondCheckinLeadDuration ?? 0;
                    break;
                case "prospect":
                    first = account?.FirstCheckinProspectDuration ?? 0;
                    second = account?.SecondCheckinProspectDuration ?? 0;
                    break;
                case "client":
                    first = account?.FirstCheckinClientDuration ?? 0;
                    second = account?.SecondCheckinClientDuration ?? 0;
                    break;
                case "autres":
                    first = account?.FirstCheckinOtherDuration ?? 0;
                    second = account?.SecondCheckinOtherDuration ?? 0;
                    break;
                default:
                    return CheckInState.None;
            }

            var now = DateTime.UtcNow;
            if (contact.LastCheckinAt > now.AddDays(-first))
                return CheckInState.Vert;
            if (contact.LastCheckinAt > now.AddDays(-(first + second)))
                return CheckInState.Orange;
            return CheckInState.Rouge;
        }

        static Account GetAccount()
        {
            try
            {
                // A converter can't be async, so the local store is read on a pool thread and
                // this thread waits for it; the read needs nothing from the UI thread.
                var store = FreshIOC.Container.Resolve<IStoreManagerGen>();
                return Task.Run(() => store.AccountStore.GetItemsAsync()).GetAwaiter().GetResult()?.FirstOrDefault();
            }
            catch (Exception)
            {
                // No store yet: every duration counts as 0, as in ContactStore.
                return null;
            }
        }
    }
}
