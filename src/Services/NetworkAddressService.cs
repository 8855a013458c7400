using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DocumentServer.Windows.Services;

public class NetworkAddressService
{
    /// <summary>
    /// IPv4 addresses of the interfaces that are up, without loopback and link-local 169.254.x.x;
    /// private LAN ranges come first, since a phone on the same Wi-Fi reaches those.
    /// </summary>
    public List<string> GetPreferredLocalIPv4Addresses()
        => NetworkInterface.GetAllNetworkInterfaces()
            .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(x => x.GetIPProperties().UnicastAddresses)
            .Select(x => x.Address)
            .Where(x => x.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x) && x.GetAddressBytes() is not [169, 254, ..])
            .OrderBy(x => IsPrivate(x.GetAddressBytes()) ? 0 : 1)
            .Select(x => x.ToString())
            .Distinct()
            .ToList();

    private static bool IsPrivate(byte[] bytes) => bytes switch
    {
        [192, 168, ..] => true,
        [10, ..] => true,
        [172, >= 16 and <= 31, ..] => true,
        _ => false
    };
}
