// Stand-in for Xamarin.Essentials.Connectivity (with NetworkAccess, ConnectionProfile, ConnectivityChangedEventArgs):
// the network state is read from this machine's network interfaces, and their changes are raised on the UI thread.
using System;
using System.Collections.Generic;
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

    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        private static readonly object Gate = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;
        private static (NetworkAccess Access, string Profiles) _last;

        /// <summary>Internet when an interface that is up (not loopback) has a gateway; Local when none has; else None.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = Up();
                if (up.Length == 0) return NetworkAccess.None;
                // Any interface with a gateway counts as Internet, so this stub never gives
                // ConstrainedInternet or Unknown, both of which Xamarin.Essentials can report from
                // the platform's own connectivity checks.
                return up.Any(i => i.GetIPProperties().GatewayAddresses.Count > 0) ? NetworkAccess.Internet : NetworkAccess.Local;
            }
        }

        /// <summary>
        /// No interface type maps to Bluetooth here, so unlike Xamarin.Essentials this stub never
        /// reports that profile.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Up().Select(i => i.NetworkInterfaceType switch
        {
            NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT
                or NetworkInterfaceType.FastEthernetFx or NetworkInterfaceType.Ethernet3Megabit => ConnectionProfile.Ethernet,
            NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
            NetworkInterfaceType.Ppp or NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 => ConnectionProfile.Cellular,
            _ => ConnectionProfile.Unknown
        }).Distinct().ToList();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Gate)
                {
                    if (_changed == null)
                    {
                        _last = State();
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                    }
                    _changed += value;
                }
            }
            remove
            {
                lock (Gate)
                {
                    _changed -= value;
                    if (_changed == null) NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                }
            }
        }

        private static NetworkInterface[] Up() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .ToArray();

        private static (NetworkAccess, string) State() => (NetworkAccess, string.Join(",", ConnectionProfiles));

        private static void OnNetworkChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handlers;
            lock (Gate)
            {
                var now = State();
                if (now == _last) return;
                _last = now;
                handlers = _changed;
            }
            var args = new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles);
            Platform.OnMainThread(() => handlers?.Invoke(null, args));
        }
    }
}
