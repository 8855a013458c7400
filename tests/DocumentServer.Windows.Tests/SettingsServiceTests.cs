/*
 * Round-trips ServerSettings through SettingsService on a temporary path, and checks that a
 * missing or unparsable file loads the default settings instead of throwing.
 */
using DocumentServer.Windows.Models;
using DocumentServer.Windows.Services;
using Xunit;

namespace DocumentServer.Windows.Tests;

public class SettingsServiceTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Deletes only if a test created the folder, since Directory.Delete throws when it is
        // missing.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
    }

    [Fact]
    public void SavedSettingsLoadBackEqual()
    {
        // The DocumentServer subfolder does not exist yet, so Save has to create it.
        var service = new SettingsService(Path.Combine(_folder, "DocumentServer", "settings.json"));

        service.Save(new ServerSettings { DocumentRoot = "/srv/docs", Port = 9090, AppTitle = "Office", LanguageCode = "en" });
        var loaded = service.Load();

        Assert.Equal(("/srv/docs", 9090, "Office", "en"), (loaded.DocumentRoot, loaded.Port, loaded.AppTitle, loaded.LanguageCode));
    }

    [Fact]
    public void MissingOrBrokenFileLoadsDefaults()
    {
        var path = Path.Combine(_folder, "settings.json");
        var service = new SettingsService(path);
        var missing = service.Load();
        Directory.CreateDirectory(_folder);
        // The object is cut off after the Port key, so the file is not valid JSON.
        File.WriteAllText(path, "{ \"Port\": ");
        var broken = service.Load();

        foreach (var settings in new[] { missing, broken })
        {
            Assert.Equal((string.Empty, 8010, "My documents", "ru"), (settings.DocumentRoot, settings.Port, settings.AppTitle, settings.LanguageCode));
        }
    }
}
