namespace DocumentServer.Windows;

/// <summary>
/// Lets the user pick which of several server addresses the QR code should carry.
/// </summary>
public class QrAddressSelectionForm : Form
{
    private readonly ListBox _lstAddresses = new();

    public QrAddressSelectionForm(string title, string prompt, string okText, string cancelText, List<string> addresses)
    {
        var lblPrompt = new Label { Text = prompt, Location = new Point(12, 12), Size = new Size(360, 36) };
        var btnOk = new Button { Text = okText, DialogResult = DialogResult.OK, Location = new Point(196, 180), Size = new Size(85, 30) };
        var btnCancel = new Button { Text = cancelText, DialogResult = DialogResult.Cancel, Location = new Point(287, 180), Size = new Size(85, 30) };

        _lstAddresses.Location = new Point(12, 52);
        _lstAddresses.Size = new Size(360, 116);
        _lstAddresses.Items.AddRange([.. addresses]);
        _lstAddresses.SelectedIndex = addresses.Count > 0 ? 0 : -1;
        _lstAddresses.DoubleClick += (_, _) => DialogResult = DialogResult.OK;

        Text = title;
        ClientSize = new Size(384, 222);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterParent;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        AcceptButton = btnOk;
        CancelButton = btnCancel;
        Controls.AddRange([lblPrompt, _lstAddresses, btnOk, btnCancel]);
    }

    public string? SelectedAddress => _lstAddresses.SelectedItem as string;
}
