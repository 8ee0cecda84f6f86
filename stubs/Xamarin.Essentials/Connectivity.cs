// Stand-in for Xamarin.Essentials' Connectivity: the network access computed from this machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown && n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .ToList();
                // Any up non-loopback interface counts as Internet. Unlike Xamarin.Essentials,
                // this stub never reports Unknown or ConstrainedInternet.
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                if (up.Count > 0)
                    return NetworkAccess.Local;
                return NetworkAccess.None;
            }
        }
    }
}
