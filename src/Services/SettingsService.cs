using System.Text.Json;
using DocumentServer.Windows.Models;

namespace DocumentServer.Windows.Services;

public class SettingsService(string settingsPath)
{
    /// <summary>
    /// A missing or unreadable file gives the defaults, so a broken file never stops the program
    /// from starting.
    /// </summary>
    public ServerSettings Load()
    {
        try
        {
            return JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(settingsPath)) ?? new ServerSettings();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            return new ServerSettings();
        }
    }

    public void Save(ServerSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(settingsPath)!);
        File.WriteAllText(settingsPath, JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
    }
}
