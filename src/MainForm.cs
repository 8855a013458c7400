/*
 * Runs the main window of a document server: the user picks a folder, port, title and language,
 * starts or stops the hosted server, copies or scans its addresses, and watches live statistics.
 * All UI text is looked up by key through T, so changing _settings.LanguageCode and calling
 * ApplyLocalization retranslates every label, including composed status and statistics strings. A
 * tray icon mirrors the status with a coloured dot and offers start, stop, open and exit, while
 * closing the window only hides it to the tray until exit is chosen. A one-second UI timer pulls
 * statistics snapshots from the same service the server host writes to. The constructor's order
 * matters, since the language menu, window icon and tray each depend on state built by an earlier
 * step.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using DocumentServer.Windows.Models;
using DocumentServer.Windows.Services;
using Timer = System.Windows.Forms.Timer;

namespace DocumentServer.Windows;

public partial class MainForm : Form
{
    private readonly NetworkAddressService _networkAddressService = new();
    private readonly SettingsService _settingsService;
    private readonly LogService _logService;
    private readonly ServerHost _serverHost;
    private readonly LocalizationService _localizationService = new();
    private readonly ServerStatisticsService _statisticsService = new();

    private ServerSettings _settings;
    private NotifyIcon? _notifyIcon;
    private ContextMenuStrip? _trayMenu;
    private ToolStripMenuItem? _trayStartItem;
    private ToolStripMenuItem? _trayStopItem;
    private ToolStripMenuItem? _trayOpenItem;
    private ToolStripMenuItem? _trayExitItem;
    private Icon? _baseTrayIcon;
    private Icon? _currentTrayIcon;
    private ContextMenuStrip? _languageMenu;
    /// <summary>
    /// Refilled only by UpdateAddressBlock, which runs once at construction and after each
    /// successful start; the copy and QR actions read whatever it held last.
    /// </summary>
    private List<string> _currentNetworkAddresses = [];
    /// <summary>
    /// Keyed case-insensitively so a stored code such as "EN" still finds the "en" entry.
    /// </summary>
    private readonly Dictionary<string, ToolStripMenuItem> _languageMenuItems = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Image> _languageFlagImages = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Set only by ExitApplicationAsync; while false, OnFormClosing cancels the close and hides the
    /// window to the tray instead.
    /// </summary>
    private bool _allowExit;
    /// <summary>
    /// Keeps the tray balloon to one showing per run of the form.
    /// </summary>
    private bool _trayHintShown;
    /// <summary>
    /// Remembered so ApplyLocalization can re-render the current status in a newly chosen language.
    /// </summary>
    private string _statusKey = "status_stopped";
    /// <summary>
    /// Shared by the status panel's paint handler and the tray icon composition.
    /// </summary>
    private Color _statusDotColor = Color.IndianRed;
    /// <summary>
    /// A Windows Forms timer raises Tick on the UI thread, so its handler can update controls
    /// directly.
    /// </summary>
    private readonly Timer _statsTimer = new();

    public MainForm(SettingsService settingsService, LogService logService, ServerSettings settings)
    {
        _settingsService = settingsService;
        _logService = logService;
        _settings = settings;
        // The host gets the same statistics instance that RefreshStatisticsUi reads snapshots
        // from.
        _serverHost = new ServerHost(logService, _statisticsService);

        InitializeComponent();
        // Must run before LoadSettingsToUi, because SelectLanguage sets the flag button image from
        // _languageFlagImages.
        InitializeLanguageMenu();
        LoadSettingsToUi();
        // Must precede InitializeTray, which takes _baseTrayIcon as its starting icon.
        ApplyWindowIcon();
        InitializeTray();
        // Called again here because the pass inside LoadSettingsToUi ran before the tray existed
        // and skipped the tray texts.
        ApplyLocalization();
        UpdateAddressBlock();
        SyncTrayMenuState();
        UpdateStatusByKey("status_stopped");
        _statsTimer.Interval = 1000;
        _statsTimer.Tick += (_, _) => RefreshStatisticsUi();
        _statsTimer.Start();
        // Fills the statistics labels now instead of leaving them blank until the first one-second
        // tick.
        RefreshStatisticsUi();
    }

    /// <summary>
    /// Resolves the key in the current language on every call, so no translated text is cached.
    /// </summary>
    private string T(string key) => _localizationService.T(_settings.LanguageCode, key);

    /// <summary>
    /// Builds one menu item per supported language, loading its flag at 32x24 once and caching it
    /// for reuse by the flag button.
    /// </summary>
    private void InitializeLanguageMenu()
    {
        _languageMenu = new ContextMenuStrip();

        foreach (var language in _localizationService.Languages)
        {
            var flag = SvgFlagImageService.Load(language.FlagFile, new Size(32, 24));
            _languageFlagImages[language.Code] = flag;

            // Each click handler captures its own language.Code and saves, unlike the startup
            // path, which passes save false.
            var item = new ToolStripMenuItem(GetLanguageCodeLabel(language.Code), flag, (_, _) => SelectLanguage(language.Code, true))
            {
                Tag = language.Code
            };

            _languageMenuItems[language.Code] = item;
            _languageMenu.Items.Add(item);
        }
    }

    /// <summary>
    /// Reassigns every translated text; safe to call repeatedly, including before the tray is
    /// built.
    /// </summary>
    private void ApplyLocalization()
    {
        Text = T("app_name");
        lblDocRoot.Text = T("label_document_root");
        btnSelectFolder.Text = T("button_select_folder");
        lblPort.Text = T("label_port");
        lblTitle.Text = T("label_app_title");
        btnStart.Text = T("button_start");
        btnStop.Text = T("button_stop");
        lblLocalhost.Text = T("address_local");
        lblNetwork.Text = T("address_mobile");
        btnCopyAddress.Text = T("button_copy");
        btnOpenBrowser.Text = T("button_open_browser");
        btnShowQrCode.Text = T("button_show_qr");
        lblHint.Text = T("firewall_hint");
        linkFirewallHelp.Text = T("firewall_help_link");
        btnLanguageFlag.AccessibleName = GetLanguageCodeLabel(GetSelectedLanguage().Code);
        grpStats.Text = T("stats_group");
        lblStatsHeader.Text = T("stats_group");
        lblRecentConnections.Text = T("stats_recent_connections");
        lblRecentFiles.Text = T("stats_recent_files");

        // InitializeTray creates all four tray items and the notify icon together, so a non-null
        // start item implies the rest exist.
        if (_trayStartItem is not null)
        {
            _trayStartItem.Text = T("tray_start");
            _trayStopItem!.Text = T("tray_stop");
            _trayOpenItem!.Text = T("tray_open");
            _trayExitItem!.Text = T("tray_exit");
            _notifyIcon!.Text = T("app_name");
        }

        // Composed strings are rebuilt from their keys here so they switch language too.
        UpdateStatusByKey(_statusKey);
        RefreshStatisticsUi();
        UpdateLanguageMenuSelection();
    }

    /// <summary>
    /// Prefers Resources\app.ico beside the executable and falls back to the executable's own
    /// associated icon.
    /// </summary>
    private void ApplyWindowIcon()
    {
        var iconPath = Path.Combine(AppContext.BaseDirectory, "Resources", "app.ico");
        if (File.Exists(iconPath))
        {
            Icon = new Icon(iconPath);
        }
        else
        {
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        }

        // Kept as the undecorated base from which every coloured tray status icon is drawn.
        _baseTrayIcon = Icon;
    }

    /// <summary>
    /// Item texts start empty and are filled by ApplyLocalization; stopping from the tray passes
    /// showStoppedMessage false, so it raises no confirmation box.
    /// </summary>
    private void InitializeTray()
    {
        _trayMenu = new ContextMenuStrip();
        _trayStartItem = new ToolStripMenuItem("", null, async (_, _) => await StartServerAsync());
        _trayStopItem = new ToolStripMenuItem("", null, async (_, _) => await StopServerAsync(showStoppedMessage: false));
        _trayOpenItem = new ToolStripMenuItem("", null, (_, _) => ShowMainWindow());
        _trayExitItem = new ToolStripMenuItem("", null, async (_, _) => await ExitApplicationAsync());

        _trayMenu.Items.AddRange([_trayStartItem, _trayStopItem, new ToolStripSeparator(), _trayOpenItem, _trayExitItem]);

        _notifyIcon = new NotifyIcon
        {
            Icon = _baseTrayIcon,
            Visible = true,
            ContextMenuStrip = _trayMenu
        };

        _notifyIcon.DoubleClick += (_, _) => ShowMainWindow();
    }

    /// <summary>
    /// Clamps the port because assigning a Value outside the NumericUpDown's 1–65535 range throws;
    /// a stored 0 becomes 1, and 70000 becomes 65535.
    /// </summary>
    private void LoadSettingsToUi()
    {
        txtDocumentRoot.Text = _settings.DocumentRoot;
        numPort.Value = Math.Clamp(_settings.Port, 1, 65535);
        txtAppTitle.Text = string.IsNullOrWhiteSpace(_settings.AppTitle) ? "My documents" : _settings.AppTitle;
        // An unknown or empty stored language code falls back to "ru", and save false keeps
        // loading from writing settings back.
        var languageCode = _localizationService.Languages.Any(x =>
            x.Code.Equals(_settings.LanguageCode, StringComparison.OrdinalIgnoreCase))
            ? _settings.LanguageCode
            : "ru";
        SelectLanguage(languageCode, save: false);
    }

    /// <summary>
    /// Builds a fresh settings object from the controls; the language has no input control, so it
    /// is carried over from _settings.
    /// </summary>
    private ServerSettings ReadSettingsFromUi() => new()
    {
        DocumentRoot = txtDocumentRoot.Text.Trim(),
        Port = (int)numPort.Value,
        AppTitle = string.IsNullOrWhiteSpace(txtAppTitle.Text) ? "My documents" : txtAppTitle.Text.Trim(),
        LanguageCode = _settings.LanguageCode
    };

    /// <summary>
    /// Replaces _settings wholesale, so any field not copied in ReadSettingsFromUi is reset on
    /// save.
    /// </summary>
    private void SaveSettings()
    {
        _settings = ReadSettingsFromUi();
        _settingsService.Save(_settings);
    }

    /// <summary>
    /// Maps running to green and starting or stopping to amber; every other key, including
    /// status_stopped and status_start_error, gives red.
    /// </summary>
    private void UpdateStatusByKey(string statusKey)
    {
        _statusKey = statusKey;
        lblStatus.Text = $"{T("status_prefix")}: {T(statusKey)}";
        _statusDotColor = statusKey switch
        {
            "status_running" => Color.SeaGreen,
            "status_starting" => Color.Goldenrod,
            "status_stopping" => Color.Goldenrod,
            _ => Color.IndianRed
        };
        // Invalidate queues a repaint, letting pnlStatusDot_Paint draw with the new colour.
        pnlStatusDot.Invalidate();
        UpdateTrayStatusDot(_statusDotColor);
    }

    /// <summary>
    /// Rebuilds all statistics text and both lists from a fresh snapshot; runs every second and
    /// after each language change.
    /// </summary>
    private void RefreshStatisticsUi()
    {
        var snapshot = _statisticsService.GetSnapshot(_serverHost.IsRunning);
        lblOnlineClients.Text = $"{T("stats_online_clients")}: {snapshot.OnlineClientsCount}";
        lblRequestsPerMinute.Text = $"{T("stats_requests_per_min")}: {snapshot.RequestsPerMinute}";
        lblFilesServedToday.Text = $"{T("stats_files_served_today")}: {snapshot.FilesServedToday}";
        lblCurrentTraffic.Text = $"{T("stats_current_traffic")}: {FormatTraffic(snapshot.CurrentTrafficBytesPerSecond)}";

        // BeginUpdate/EndUpdate suppress redrawing while the list is cleared and refilled,
        // avoiding flicker on each tick.
        lstRecentConnections.BeginUpdate();
        lstRecentConnections.Items.Clear();
        foreach (var client in snapshot.RecentClients)
        {
            lstRecentConnections.Items.Add(client);
        }

        lstRecentConnections.EndUpdate();

        lstRecentFiles.BeginUpdate();
        lstRecentFiles.Items.Clear();
        foreach (var file in snapshot.RecentFiles)
        {
            lstRecentFiles.Items.Add(file);
        }

        lstRecentFiles.EndUpdate();
    }

    /// <summary>
    /// Shows KB/s below 1024 KB and MB/s otherwise, with at most one decimal: 1536 bytes/s gives
    /// 1.5 KB/s, and 3145728 gives 3072 KB, shown as 3 MB/s.
    /// </summary>
    private string FormatTraffic(double bytesPerSecond)
    {
        var kb = bytesPerSecond / 1024d;
        if (kb < 1024d)
        {
            return $"{kb:0.#} {T("stats_kb_per_sec")}";
        }

        var mb = kb / 1024d;
        return $"{mb:0.#} {T("stats_mb_per_sec")}";
    }

    /// <summary>
    /// Does nothing until both the tray and base icon exist, which is why constructor calls before
    /// InitializeTray have no tray effect.
    /// </summary>
    private void UpdateTrayStatusDot(Color dotColor)
    {
        if (_notifyIcon is null || _baseTrayIcon is null)
        {
            return;
        }

        // Only the previously composed icon is disposed; _currentTrayIcon starts null, so the base
        // icon is never released here.
        _currentTrayIcon?.Dispose();
        _currentTrayIcon = CreateStatusIcon(_baseTrayIcon, dotColor);
        _notifyIcon.Icon = _currentTrayIcon;
    }

    /// <summary>
    /// Draws the base icon at 16x16 and overlays a 6x6 dot in the lower-right corner at (9,9),
    /// outlined in white so it shows on dark or light icons.
    /// </summary>
    private static Icon CreateStatusIcon(Icon baseIcon, Color color)
    {
        using var baseBitmap = new Bitmap(16, 16);
        using var graphics = Graphics.FromImage(baseBitmap);

        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        graphics.Clear(Color.Transparent);
        graphics.DrawIcon(baseIcon, new Rectangle(0, 0, 16, 16));

        var dotRect = new Rectangle(9, 9, 6, 6);
        using var dotBrush = new SolidBrush(color);
        using var borderPen = new Pen(Color.White, 1f);
        graphics.FillEllipse(dotBrush, dotRect);
        graphics.DrawEllipse(borderPen, dotRect);

        // Icon.FromHandle does not own the HICON from GetHicon, so a clone that owns its copy is
        // returned and the HICON is destroyed (Mono has no DestroyIcon).
        var handle = baseBitmap.GetHicon();
        using var handleIcon = Icon.FromHandle(handle);
        var icon = (Icon)handleIcon.Clone();
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            DestroyIcon(handle);
        }

        return icon;
    }

    [DllImport("user32.dll")]
    private static extern bool DestroyIcon(IntPtr handle);

    /// <summary>
    /// Validates in order (already running, empty folder, missing folder, port range, port in use),
    /// each failure showing a warning and returning false before any state changes.
    /// </summary>
    private async Task<bool> StartServerAsync()
    {
        if (_serverHost.IsRunning)
        {
            MessageBox.Show(T("msg_server_running"), T("msg_info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        var settings = ReadSettingsFromUi();
        if (string.IsNullOrWhiteSpace(settings.DocumentRoot))
        {
            MessageBox.Show(T("msg_select_folder"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        if (!Directory.Exists(settings.DocumentRoot))
        {
            MessageBox.Show(T("msg_folder_not_found"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        if (settings.Port is <= 0 or > 65535)
        {
            MessageBox.Show(T("msg_port_invalid"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        if (!ServerHost.IsPortAvailable(settings.Port))
        {
            // string.Format inserts the port as the first placeholder argument of the translated
            // message.
            MessageBox.Show(string.Format(T("msg_port_busy"), settings.Port), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        try
        {
            // Inputs are locked before starting and stay locked on success until a stop re-enables
            // them.
            ToggleInputs(false);
            UpdateStatusByKey("status_starting");
            // Settings are saved before the start attempt, so the entered values persist even if
            // starting fails.
            SaveSettings();

            await _serverHost.StartAsync(settings);

            UpdateStatusByKey("status_running");
            // Addresses are refreshed after a successful start, so the port shown matches the one
            // just bound.
            UpdateAddressBlock();
            SyncTrayMenuState();
            return true;
        }
        catch (Exception ex)
        {
            _logService.Error("Failed to start server.", ex);
            UpdateStatusByKey("status_start_error");
            ToggleInputs(true);
            SyncTrayMenuState();
            MessageBox.Show(T("msg_start_failed"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// When nothing is running, it still resets the status and tray to stopped and returns false;
    /// the message box appears only for the button path.
    /// </summary>
    private async Task<bool> StopServerAsync(bool showStoppedMessage)
    {
        if (!_serverHost.IsRunning)
        {
            UpdateStatusByKey("status_stopped");
            SyncTrayMenuState();
            if (showStoppedMessage)
            {
                MessageBox.Show(T("msg_server_stopped"), T("msg_info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return false;
        }

        try
        {
            UpdateStatusByKey("status_stopping");
            await _serverHost.StopAsync();
            ToggleInputs(true);
            UpdateStatusByKey("status_stopped");
            SyncTrayMenuState();
            return true;
        }
        catch (Exception ex)
        {
            _logService.Error("Failed to stop server.", ex);
            MessageBox.Show(T("msg_stop_failed"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }

    /// <summary>
    /// Sets _allowExit first so the Close call at the end passes through OnFormClosing instead of
    /// hiding to the tray.
    /// </summary>
    private async Task ExitApplicationAsync()
    {
        _allowExit = true;

        if (_serverHost.IsRunning)
        {
            // Awaiting the stop here means OnFormClosing normally finds the server stopped and
            // skips its blocking stop.
            await StopServerAsync(showStoppedMessage: false);
        }

        if (_notifyIcon is not null)
        {
            // Hiding the icon before disposing removes it from the notification area at once;
            // OnFormClosing then finds _notifyIcon null and skips its own cleanup.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }

        _currentTrayIcon?.Dispose();
        _currentTrayIcon = null;

        Close();
    }

    /// <summary>
    /// Reverses MinimizeToTray: shows the window, restores it, returns it to the taskbar and brings
    /// it to the front.
    /// </summary>
    private void ShowMainWindow()
    {
        Show();
        WindowState = FormWindowState.Normal;
        ShowInTaskbar = true;
        Activate();
    }

    private void MinimizeToTray()
    {
        Hide();
        ShowInTaskbar = false;

        if (!_trayHintShown && _notifyIcon is not null)
        {
            _notifyIcon.BalloonTipTitle = T("tray_balloon_title");
            _notifyIcon.BalloonTipText = T("tray_balloon_text");
            // The balloon requests a 3000 ms timeout.
            _notifyIcon.ShowBalloonTip(3000);
            _trayHintShown = true;
        }
    }

    /// <summary>
    /// Keeps exactly one of start and stop enabled, matching the host's running state.
    /// </summary>
    private void SyncTrayMenuState()
    {
        if (_trayStartItem is null || _trayStopItem is null)
        {
            return;
        }

        _trayStartItem.Enabled = !_serverHost.IsRunning;
        _trayStopItem.Enabled = _serverHost.IsRunning;
    }

    private async void btnStart_Click(object? sender, EventArgs e)
    {
        await StartServerAsync();
    }

    private async void btnStop_Click(object? sender, EventArgs e)
    {
        await StopServerAsync(showStoppedMessage: true);
    }

    private void btnSelectFolder_Click(object? sender, EventArgs e)
    {
        // Preselects the current path only if it exists; on OK the new folder is saved at once,
        // without waiting for a start.
        using var dialog = new FolderBrowserDialog
        {
            Description = T("msg_select_folder"),
            SelectedPath = Directory.Exists(txtDocumentRoot.Text) ? txtDocumentRoot.Text : string.Empty
        };

        if (dialog.ShowDialog(this) == DialogResult.OK)
        {
            txtDocumentRoot.Text = dialog.SelectedPath;
            SaveSettings();
        }
    }

    private void btnCopyAddress_Click(object? sender, EventArgs e)
    {
        // Copies the first network address when one exists, otherwise the localhost URL.
        Clipboard.SetText(GetPreferredServerAddress());
        MessageBox.Show(T("msg_address_copied"), T("msg_info"), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    /// <summary>
    /// Opens the health endpoint on localhost for the port currently in the box; UseShellExecute
    /// true lets the shell hand the URL to the default browser.
    /// </summary>
    private void btnOpenBrowser_Click(object? sender, EventArgs e)
    {
        var port = (int)numPort.Value;
        var url = $"http://localhost:{port}/api/health";

        Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
    }

    private void btnShowQrCode_Click(object? sender, EventArgs e)
    {
        try
        {
            // Null means the user cancelled the address choice, so no window opens.
            var qrAddress = SelectQrCodeAddress();
            if (qrAddress is null)
            {
                return;
            }

            var form = new QrCodeBrowserForm(T("qr_window_title"), T("qr_heading"), T("qr_instruction"), qrAddress)
            {
                Icon = Icon
            };

            // Shown modeless and owned by this window, so several QR windows can be open.
            form.Show(this);
        }
        catch (Exception ex)
        {
            _logService.Error("Failed to show QR code.", ex);
            MessageBox.Show(T("msg_qr_failed"), T("msg_error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void linkFirewallHelp_LinkClicked(object? sender, LinkLabelLinkClickedEventArgs e)
    {
        MessageBox.Show(T("firewall_help_text"), T("firewall_help_title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void btnLanguageFlag_Click(object? sender, EventArgs e)
    {
        // Drops the language menu just below the flag button's lower-left corner.
        _languageMenu?.Show(btnLanguageFlag, new Point(0, btnLanguageFlag.Height));
    }

    /// <summary>
    /// Sets the language, updates the flag button and retranslates the UI; an unknown code falls
    /// back to "ru", so a "ru" entry must exist or First throws.
    /// </summary>
    private void SelectLanguage(string code, bool save)
    {
        var language = _localizationService.Languages.FirstOrDefault(x =>
            x.Code.Equals(code, StringComparison.OrdinalIgnoreCase))
            ?? _localizationService.Languages.First(x =>
                x.Code.Equals("ru", StringComparison.OrdinalIgnoreCase));

        _settings.LanguageCode = language.Code;
        if (_languageFlagImages.TryGetValue(language.Code, out var flag))
        {
            btnLanguageFlag.Image = flag;
        }

        btnLanguageFlag.Tag = language.Code;
        btnLanguageFlag.Text = GetLanguageCodeLabel(language.Code);
        ApplyLocalization();
        if (save)
        {
            SaveSettings();
        }
    }

    /// <summary>
    /// Same lookup and "ru" fallback as SelectLanguage, applied to the stored code.
    /// </summary>
    private SupportedLanguage GetSelectedLanguage()
        => _localizationService.Languages.FirstOrDefault(x =>
               x.Code.Equals(_settings.LanguageCode, StringComparison.OrdinalIgnoreCase))
           ?? _localizationService.Languages.First(x =>
               x.Code.Equals("ru", StringComparison.OrdinalIgnoreCase));

    private void UpdateLanguageMenuSelection()
    {
        foreach (var (code, item) in _languageMenuItems)
        {
            item.Checked = code.Equals(_settings.LanguageCode, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Gives short badge text: listed codes map explicitly ("ja" to "JP"), and others take up to
    /// two leading characters uppercased, so "en" becomes "EN", "de-DE" becomes "DE", and "x"
    /// becomes "X".
    /// </summary>
    private static string GetLanguageCodeLabel(string code) => code switch
    {
        "zh-Hans" => "CN",
        "pt-BR" => "BR",
        "ja" => "JP",
        "ko" => "KR",
        "kk" => "KZ",
        "ar" => "AR",
        _ => code[..Math.Min(2, code.Length)].ToUpperInvariant()
    };

    /// <summary>
    /// The address, copy, browser and QR actions all read numPort, so locking it while running
    /// keeps them on the running port.
    /// </summary>
    private void ToggleInputs(bool enabled)
    {
        txtDocumentRoot.Enabled = enabled;
        btnSelectFolder.Enabled = enabled;
        numPort.Enabled = enabled;
    }

    private void UpdateAddressBlock()
    {
        var port = (int)numPort.Value;
        lblLocalhostAddress.Text = $"http://localhost:{port}";

        _currentNetworkAddresses = _networkAddressService.GetPreferredLocalIPv4Addresses();
        if (_currentNetworkAddresses.Count == 0)
        {
            txtNetworkAddresses.Text = $"http://localhost:{port}";
            return;
        }

        txtNetworkAddresses.Text = string.Join(Environment.NewLine, _currentNetworkAddresses.Select(ip => $"http://{ip}:{port}"));
    }

    private string GetPreferredServerAddress()
    {
        var port = (int)numPort.Value;
        var networkAddress = _currentNetworkAddresses.FirstOrDefault();
        return networkAddress is not null
            ? $"http://{networkAddress}:{port}"
            : $"http://localhost:{port}";
    }

    /// <summary>
    /// Returns the only address directly, otherwise asks the user to pick one; cancelling the
    /// picker yields null.
    /// </summary>
    private string? SelectQrCodeAddress()
    {
        var port = (int)numPort.Value;
        List<string> addresses = _currentNetworkAddresses.Count > 0
            ? _currentNetworkAddresses.Select(ip => $"http://{ip}:{port}").ToList()
            : [$"http://localhost:{port}"];

        if (addresses.Count == 1)
        {
            return addresses[0];
        }

        using var dialog = new QrAddressSelectionForm(
            T("qr_select_title"),
            T("qr_select_prompt"),
            T("button_ok"),
            T("button_cancel"),
            addresses);

        return dialog.ShowDialog(this) == DialogResult.OK ? dialog.SelectedAddress : null;
    }

    /// <summary>
    /// Clears to the form's back colour and fills a circle inset by 1 pixel, 12x12 on the 14x14
    /// panel.
    /// </summary>
    private void pnlStatusDot_Paint(object? sender, PaintEventArgs e)
    {
        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        e.Graphics.Clear(BackColor);

        using var dotBrush = new SolidBrush(_statusDotColor);
        e.Graphics.FillEllipse(dotBrush, 1, 1, pnlStatusDot.Width - 2, pnlStatusDot.Height - 2);
    }

    /// <summary>
    /// Without _allowExit the close is cancelled and the window goes to the tray; otherwise it
    /// stops the timer, saves settings, stops a still-running server and removes the tray icon
    /// before closing.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (!_allowExit)
        {
            e.Cancel = true;
            MinimizeToTray();
            return;
        }

        _statsTimer.Stop();
        SaveSettings();
        if (_serverHost.IsRunning)
        {
            // Blocks on the UI thread because FormClosing cannot await. A stop that fails again is
            // only logged, so the app still exits and the port is freed with the process.
            try
            {
                _serverHost.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logService.Error("Failed to stop server.", ex);
            }
        }

        if (_notifyIcon is not null)
        {
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }

        _currentTrayIcon?.Dispose();
        _currentTrayIcon = null;
        base.OnFormClosing(e);
    }
}
