namespace DocumentServer.Windows;

partial class MainForm
{
    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

    /// <summary>
    ///  Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        txtDocumentRoot = new TextBox();
        btnSelectFolder = new Button();
        numPort = new NumericUpDown();
        txtAppTitle = new TextBox();
        btnStart = new Button();
        btnStop = new Button();
        lblStatus = new Label();
        pnlStatusDot = new Panel();
        lblLocalhostAddress = new Label();
        txtNetworkAddresses = new TextBox();
        btnCopyAddress = new Button();
        btnOpenBrowser = new Button();
        btnShowQrCode = new Button();
        linkFirewallHelp = new LinkLabel();
        lblDocRoot = new Label();
        lblPort = new Label();
        lblTitle = new Label();
        lblLocalhost = new Label();
        lblNetwork = new Label();
        lblHint = new Label();
        lblLanguage = new Label();
        btnLanguageFlag = new Button();
        grpStats = new GroupBox();
        lblStatsHeader = new Label();
        lblOnlineClients = new Label();
        lblRequestsPerMinute = new Label();
        lblFilesServedToday = new Label();
        lblCurrentTraffic = new Label();
        lblRecentConnections = new Label();
        lstRecentConnections = new ListBox();
        lblRecentFiles = new Label();
        lstRecentFiles = new ListBox();
        ((System.ComponentModel.ISupportInitialize)numPort).BeginInit();
        grpStats.SuspendLayout();
        SuspendLayout();

        Text = "MyDocs Server";
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1080, 560);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;

        pnlStatusDot.Location = new Point(16, 15);
        pnlStatusDot.Size = new Size(14, 14);
        pnlStatusDot.Paint += pnlStatusDot_Paint;

        lblStatus.Location = new Point(36, 12);
        lblStatus.AutoSize = true;

        lblLanguage.Location = new Point(430, 16);
        lblLanguage.AutoSize = true;

        btnLanguageFlag.Location = new Point(682, 9);
        btnLanguageFlag.Size = new Size(64, 32);
        btnLanguageFlag.FlatStyle = FlatStyle.Flat;
        btnLanguageFlag.FlatAppearance.BorderSize = 0;
        btnLanguageFlag.ImageAlign = ContentAlignment.MiddleLeft;
        btnLanguageFlag.TextAlign = ContentAlignment.MiddleRight;
        btnLanguageFlag.TextImageRelation = TextImageRelation.ImageBeforeText;
        btnLanguageFlag.UseVisualStyleBackColor = true;
        btnLanguageFlag.Click += btnLanguageFlag_Click;

        lblDocRoot.Location = new Point(16, 52);
        lblDocRoot.AutoSize = true;

        txtDocumentRoot.Location = new Point(16, 76);
        txtDocumentRoot.Size = new Size(590, 27);

        btnSelectFolder.Location = new Point(620, 75);
        btnSelectFolder.Size = new Size(125, 30);
        btnSelectFolder.Click += btnSelectFolder_Click;

        lblPort.Location = new Point(16, 118);
        lblPort.AutoSize = true;

        numPort.Location = new Point(16, 142);
        numPort.Minimum = 1;
        numPort.Maximum = 65535;
        numPort.Value = 8010;
        numPort.Size = new Size(140, 27);

        lblTitle.Location = new Point(16, 184);
        lblTitle.AutoSize = true;

        txtAppTitle.Location = new Point(16, 208);
        txtAppTitle.Size = new Size(300, 27);

        btnStart.Location = new Point(16, 250);
        btnStart.Size = new Size(160, 32);
        btnStart.Click += btnStart_Click;

        btnStop.Location = new Point(188, 250);
        btnStop.Size = new Size(160, 32);
        btnStop.Click += btnStop_Click;

        lblLocalhost.Location = new Point(16, 296);
        lblLocalhost.AutoSize = true;

        lblLocalhostAddress.Text = "http://localhost:8010";
        lblLocalhostAddress.Location = new Point(16, 319);
        lblLocalhostAddress.AutoSize = true;

        lblNetwork.Location = new Point(16, 345);
        lblNetwork.AutoSize = true;

        txtNetworkAddresses.Location = new Point(16, 368);
        txtNetworkAddresses.Multiline = true;
        txtNetworkAddresses.Size = new Size(520, 58);
        txtNetworkAddresses.ReadOnly = true;

        btnCopyAddress.Location = new Point(548, 367);
        btnCopyAddress.Size = new Size(197, 28);
        btnCopyAddress.Click += btnCopyAddress_Click;

        btnOpenBrowser.Location = new Point(548, 399);
        btnOpenBrowser.Size = new Size(197, 28);
        btnOpenBrowser.Click += btnOpenBrowser_Click;

        btnShowQrCode.Location = new Point(548, 431);
        btnShowQrCode.Size = new Size(197, 28);
        btnShowQrCode.Click += btnShowQrCode_Click;

        lblHint.Location = new Point(16, 470);
        lblHint.Size = new Size(720, 32);

        linkFirewallHelp.Location = new Point(16, 512);
        linkFirewallHelp.AutoSize = true;
        linkFirewallHelp.LinkClicked += linkFirewallHelp_LinkClicked;

        grpStats.Location = new Point(760, 12);
        grpStats.Size = new Size(305, 535);

        lblStatsHeader.Location = new Point(12, 24);
        lblStatsHeader.AutoSize = true;
        lblStatsHeader.Font = new Font(lblStatsHeader.Font, FontStyle.Bold);

        lblOnlineClients.Location = new Point(12, 54);
        lblOnlineClients.AutoSize = true;

        lblRequestsPerMinute.Location = new Point(12, 78);
        lblRequestsPerMinute.AutoSize = true;

        lblFilesServedToday.Location = new Point(12, 102);
        lblFilesServedToday.AutoSize = true;

        lblCurrentTraffic.Location = new Point(12, 126);
        lblCurrentTraffic.AutoSize = true;

        lblRecentConnections.Location = new Point(12, 160);
        lblRecentConnections.AutoSize = true;

        lstRecentConnections.Location = new Point(12, 182);
        lstRecentConnections.Size = new Size(280, 144);
        lstRecentConnections.HorizontalScrollbar = true;

        lblRecentFiles.Location = new Point(12, 338);
        lblRecentFiles.AutoSize = true;

        lstRecentFiles.Location = new Point(12, 360);
        lstRecentFiles.Size = new Size(280, 164);
        lstRecentFiles.HorizontalScrollbar = true;

        grpStats.Controls.Add(lblStatsHeader);
        grpStats.Controls.Add(lblOnlineClients);
        grpStats.Controls.Add(lblRequestsPerMinute);
        grpStats.Controls.Add(lblFilesServedToday);
        grpStats.Controls.Add(lblCurrentTraffic);
        grpStats.Controls.Add(lblRecentConnections);
        grpStats.Controls.Add(lstRecentConnections);
        grpStats.Controls.Add(lblRecentFiles);
        grpStats.Controls.Add(lstRecentFiles);

        Controls.Add(pnlStatusDot);
        Controls.Add(lblStatus);
        Controls.Add(btnLanguageFlag);
        Controls.Add(lblDocRoot);
        Controls.Add(txtDocumentRoot);
        Controls.Add(btnSelectFolder);
        Controls.Add(lblPort);
        Controls.Add(numPort);
        Controls.Add(lblTitle);
        Controls.Add(txtAppTitle);
        Controls.Add(btnStart);
        Controls.Add(btnStop);
        Controls.Add(lblLocalhost);
        Controls.Add(lblLocalhostAddress);
        Controls.Add(lblNetwork);
        Controls.Add(txtNetworkAddresses);
        Controls.Add(btnCopyAddress);
        Controls.Add(btnOpenBrowser);
        Controls.Add(btnShowQrCode);
        Controls.Add(lblHint);
        Controls.Add(linkFirewallHelp);
        Controls.Add(grpStats);

        ((System.ComponentModel.ISupportInitialize)numPort).EndInit();
        grpStats.ResumeLayout(false);
        grpStats.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private TextBox txtDocumentRoot = null!;
    private Button btnSelectFolder = null!;
    private NumericUpDown numPort = null!;
    private TextBox txtAppTitle = null!;
    private Button btnStart = null!;
    private Button btnStop = null!;
    private Label lblStatus = null!;
    private Panel pnlStatusDot = null!;
    private Label lblLocalhostAddress = null!;
    private TextBox txtNetworkAddresses = null!;
    private Button btnCopyAddress = null!;
    private Button btnOpenBrowser = null!;
    private Button btnShowQrCode = null!;
    private LinkLabel linkFirewallHelp = null!;
    private Label lblDocRoot = null!;
    private Label lblPort = null!;
    private Label lblTitle = null!;
    private Label lblLocalhost = null!;
    private Label lblNetwork = null!;
    private Label lblHint = null!;
    private Label lblLanguage = null!;
    private Button btnLanguageFlag = null!;
    private GroupBox grpStats = null!;
    private Label lblStatsHeader = null!;
    private Label lblOnlineClients = null!;
    private Label lblRequestsPerMinute = null!;
    private Label lblFilesServedToday = null!;
    private Label lblCurrentTraffic = null!;
    private Label lblRecentConnections = null!;
    private ListBox lstRecentConnections = null!;
    private Label lblRecentFiles = null!;
    private ListBox lstRecentFiles = null!;
}
