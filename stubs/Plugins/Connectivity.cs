// Stand-in for Connectivity of the Xamarin.Essentials package (which outside a phone platform throws).
// NetworkAccess is read from this machine's network interfaces: Internet when an interface other than
// loopback is up, Local when only loopback is, None when none is. Tests simulate a network state by
// setting Connectivity.Override (null: read the interfaces again).
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess? Override { get; set; }

        public static NetworkAccess NetworkAccess
        {
            get
            {
                if (Override.HasValue) return Override.Value;
                try
                {
                    var up = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
                    if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)) return NetworkAccess.Internet;
                    return up.Count > 0 ? NetworkAccess.Local : NetworkAccess.None;
                }
                catch (NetworkInformationException)
                {
                    return NetworkAccess.Unknown;
                }
            }
        }
    }
}
