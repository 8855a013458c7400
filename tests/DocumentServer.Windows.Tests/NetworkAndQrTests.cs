/*
 * Checks two helpers used to reach the server from a phone: the local addresses on offer must be
 * usable LAN IPv4 addresses, and the QR window must draw a URL that a barcode reader decodes back
 * exactly.
 */
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using DocumentServer.Windows.Services;
using Xunit;
using ZXing;

namespace DocumentServer.Windows.Tests;

public class NetworkAndQrTests
{
    [Fact]
    public void AddressesAreIPv4WithoutLoopbackOrLinkLocal()
    {
        // With no qualifying network adapters the loop runs zero times and the test passes.
        foreach (var address in new NetworkAddressService().GetPreferredLocalIPv4Addresses())
        {
            Assert.True(IPAddress.TryParse(address, out var parsed) && parsed.AddressFamily == AddressFamily.InterNetwork);
            Assert.False(IPAddress.IsLoopback(parsed));
            Assert.DoesNotMatch("^169\\.254\\.", address);
        }
    }

    [Fact]
    public void QrWindowShowsTheAddressAsAReadableCode()
    {
        using var form = new QrCodeBrowserForm("QR", "Scan", "Point the camera", "http://192.168.1.20:8010");
        var image = (Bitmap)form.Controls.OfType<PictureBox>().Single().Image;

        var result = new BarcodeReader().Decode(image);

        Assert.Equal("http://192.168.1.20:8010", result?.Text);
    }
}
