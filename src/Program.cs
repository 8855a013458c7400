using DocumentServer.Windows.Services;

namespace DocumentServer.Windows;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DocumentServer");
        var logService = new LogService(Path.Combine(dataFolder, "server.log"));
        var settingsService = new SettingsService(Path.Combine(dataFolder, "settings.json"));
        var settings = settingsService.Load();

        Application.Run(new MainForm(settingsService, logService, settings));
    }
}
