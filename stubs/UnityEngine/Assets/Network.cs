// Stand-in for UnityEngine's Network and NetworkPlayer (Unity engine is not part of this project): this
// machine as a network player, with its own address.
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        /// <summary>This machine's first IPv4 address that is up and not loopback, else 127.0.0.1.</summary>
        public string ipAddress
        {
            get
            {
                try
                {
                    foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                        foreach (UnicastIPAddressInformation ip in nic.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily == AddressFamily.InterNetwork) return ip.Address.ToString();
                        }
                    }
                }
                catch (NetworkInformationException)
                {
                }
                catch (System.PlatformNotSupportedException)
                {
                }
                return "127.0.0.1";
            }
        }
    }

    public sealed class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
