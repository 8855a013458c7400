/*
 * Runs a real ServerHost on a free localhost port over a temporary document tree, then uses
 * HttpClient to check the JSON API, downloads, the HTML page, statistics and error handling.
 * InitializeAsync builds the files and starts the server before each test, and DisposeAsync stops
 * it and deletes the folder, so each test gets a fresh server.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using DocumentServer.Windows.Models;
using DocumentServer.Windows.Services;
using Xunit;

namespace DocumentServer.Windows.Tests;

public class ServerHostTests : IAsyncLifetime
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly ServerStatisticsService _statistics = new();
    private readonly HttpClient _client = new();
    private ServerHost _server = null!;
    private int _port;

    private string _root = null!;

    public async Task InitializeAsync()
    {
        _root = Path.Combine(_folder, "docs");
        // outside.txt sits beside the document root, not inside it, so the traversal request below
        // can show that files outside the root are not served.
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(_folder).FullName, "outside.txt"), "secret");
        Directory.CreateDirectory(Path.Combine(_root, "Reports"));
        File.WriteAllText(Path.Combine(_root, "readme.txt"), "hello phone");
        // The space and ampersand in the name exercise URL encoding in links and downloads.
        File.WriteAllBytes(Path.Combine(_root, "Reports", "q1 & plan.pdf"), [1, 2, 3, 4, 5]);

        // Binding to port 0 lets the OS pick a free port; the probe is stopped so the server can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        _server = new ServerHost(new LogService(Path.Combine(_folder, "server.log")), _statistics);
        // The angle brackets in the title check HTML escaping on the page.
        await _server.StartAsync(new ServerSettings { DocumentRoot = _root, Port = _port, AppTitle = "Team <docs>" });
    }

    public async Task DisposeAsync()
    {
        await _server.StopAsync();
        _client.Dispose();
        Directory.Delete(_folder, true);
    }

    private string Url(string path) => $"http://localhost:{_port}{path}";

    [Fact]
    public async Task ServesHealthManifestFilesAndPage()
    {
        Assert.Equal("{\"status\":\"ok\"}", await _client.GetStringAsync(Url("/api/health")));

        using var manifest = JsonDocument.Parse(await _client.GetStringAsync(Url("/api/manifest")));
        var items = manifest.RootElement.GetProperty("items").EnumerateArray().ToList();
        // Directories are listed too, and nested files carry their relative path with forward
        // slashes.
        Assert.Equal(["Reports", "Reports/q1 & plan.pdf", "readme.txt"], items.Select(x => x.GetProperty("path").GetString()));
        Assert.Equal("directory", items[0].GetProperty("type").GetString());
        Assert.False(items[0].TryGetProperty("size", out _));
        Assert.Equal((5, "application/pdf"), (items[1].GetProperty("size").GetInt64(), items[1].GetProperty("mime_type").GetString()));
        // 11 is the byte length of "hello phone".
        Assert.Equal((11, "text/plain"), (items[2].GetProperty("size").GetInt64(), items[2].GetProperty("mime_type").GetString()));
        Assert.True(items[2].TryGetProperty("etag", out _) && items[2].TryGetProperty("modified_at", out _));

        Assert.Equal([1, 2, 3, 4, 5], await _client.GetByteArrayAsync(Url("/files/Reports/q1%20%26%20plan.pdf")));
        // The file is counted once its bytes are written, which may be just after the client has them.
        for (var i = 0; i < 50 && _statistics.GetSnapshot(true).FilesServedToday == 0; i++)
        {
            // Fifty polls of 20 ms give the server about one second to record the download.
            await Task.Delay(20);
        }

        var snapshot = _statistics.GetSnapshot(_server.IsRunning);
        Assert.Equal(1, snapshot.FilesServedToday);
        Assert.Contains("Reports/q1 & plan.pdf", snapshot.RecentFiles[0]);
        // Only this test's HttpClient has called the server, so one client is online.
        Assert.Equal(1, snapshot.OnlineClientsCount);

        var page = await _client.GetStringAsync(Url("/"));
        Assert.Contains("<title>Team &lt;docs&gt;</title>", page);
        Assert.Contains("href=\"/files/Reports/q1%20%26%20plan.pdf\"", page);
        Assert.Contains("href=\"/files/readme.txt\"", page);
    }

    [Fact]
    public async Task AnswersErrorsAndFreesThePortOnStop()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync(Url("/files/missing.txt"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync(Url("/files/Reports"))).StatusCode);
        // The encoded slash asks for ../outside.txt, which exists, so a 404 shows the path is not
        // resolved outside the root.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync(Url("/files/..%2Foutside.txt"))).StatusCode);
        Assert.Equal(HttpStatusCode.MethodNotAllowed, (await _client.PostAsync(Url("/api/health"), new StringContent(""))).StatusCode);

        // While running, the server holds the port; after StopAsync it must be bindable again.
        Assert.False(ServerHost.IsPortAvailable(_port));
        await _server.StopAsync();
        Assert.False(_server.IsRunning);
        Assert.True(ServerHost.IsPortAvailable(_port));
    }
}
