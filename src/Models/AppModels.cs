/*
 * Plain data types shared by the app: server settings with their default values, a statistics
 * snapshot with traffic history and recent activity lists, and a document manifest. The JSON
 * attributes fix the manifest's serialized keys to snake_case names, whatever the property names.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DocumentServer.Windows.Models;

public class ServerSettings
{
    public string DocumentRoot { get; set; } = string.Empty;

    public int Port { get; set; } = 8010;

    public string AppTitle { get; set; } = "My documents";

    public string LanguageCode { get; set; } = "ru";

}

public class ServerStatisticsSnapshot
{
    public int OnlineClientsCount { get; set; }

    public int RequestsPerMinute { get; set; }

    public int FilesServedToday { get; set; }

    public List<TrafficPoint> TrafficHistory { get; set; } = [];

    public double CurrentTrafficBytesPerSecond { get; set; }

    public List<string> RecentClients { get; set; } = [];

    public List<string> RecentFiles { get; set; } = [];
}

public class TrafficPoint
{
    public DateTime TimestampUtc { get; set; }

    public long BytesPerSecond { get; set; }
}

/// <summary>
/// Root defaults to "/" and Items starts empty, so a manifest built without setting them still
/// serializes both keys.
/// </summary>
public class ManifestResponse
{
    [JsonPropertyName("root")]
    public string Root { get; set; } = "/";

    [JsonPropertyName("generated_at")]
    public DateTimeOffset GeneratedAt { get; set; }

    [JsonPropertyName("items")]
    public List<ManifestItem> Items { get; set; } = [];
}

public class ManifestItem
{
    [JsonPropertyName("type")]
    public required string Type { get; set; }

    [JsonPropertyName("name")]
    public required string Name { get; set; }

    [JsonPropertyName("path")]
    public required string Path { get; set; }

    /// <summary>
    /// Size is nullable so an item can carry no size instead of a misleading 0.
    /// </summary>
    [JsonPropertyName("size")]
    public long? Size { get; set; }

    [JsonPropertyName("modified_at")]
    public DateTimeOffset ModifiedAt { get; set; }

    [JsonPropertyName("etag")]
    public string? Etag { get; set; }

    [JsonPropertyName("mime_type")]
    public string? MimeType { get; set; }
}
