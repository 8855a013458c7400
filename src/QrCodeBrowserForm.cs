using QRCoder;

namespace DocumentServer.Windows;

/// <summary>
/// Shows the server address as a QR code, so a phone's camera opens the page without typing.
/// </summary>
public class QrCodeBrowserForm : Form
{
    private readonly PictureBox _picQrCode = new();

    public QrCodeBrowserForm(string title, string heading, string instruction, string address)
    {
        var lblHeading = new Label { Text = heading, Location = new Point(16, 12), Size = new Size(328, 24) };
        lblHeading.Font = new Font(lblHeading.Font.FontFamily, 12f, FontStyle.Bold);
        var lblInstruction = new Label { Text = instruction, Location = new Point(16, 40), Size = new Size(328, 40) };
        var lblAddress = new Label { Text = address, Location = new Point(16, 396), Size = new Size(328, 24), TextAlign = ContentAlignment.MiddleCenter };

        using (var generator = new QRCodeGenerator())
        using (var data = generator.CreateQrCode(address, QRCodeGenerator.ECCLevel.M))
        using (var code = new QRCode(data))
        {
            _picQrCode.Image = code.GetGraphic(10);
        }

        _picQrCode.Location = new Point(30, 88);
        _picQrCode.Size = new Size(300, 300);
        _picQrCode.SizeMode = PictureBoxSizeMode.Zoom;

        Text = title;
        ClientSize = new Size(360, 432);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        Controls.AddRange([lblHeading, lblInstruction, _picQrCode, lblAddress]);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _picQrCode.Image?.Dispose();
        }

        base.Dispose(disposing);
    }
}
