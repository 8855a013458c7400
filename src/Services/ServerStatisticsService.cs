using DocumentServer.Windows.Models;

namespace DocumentServer.Windows.Services;

/// <summary>
/// Collects what the server's threads report and hands the UI thread a copy; every member locks
/// the same object, so reads never see a half-written update.
/// </summary>
public class ServerStatisticsService(Func<DateTime>? clock = null)
{
    private const int WindowSeconds = 60;
    private const int CurrentTrafficSeconds = 5;
    private const int MaxRecentItems = 20;

    private readonly Func<DateTime> _now = clock ?? (() => DateTime.Now);
    private readonly object _lock = new();
    private readonly Queue<(DateTime Time, string Client)> _requests = new();
    private readonly Dictionary<long, long> _bytesBySecond = new();
    private readonly Dictionary<string, DateTime> _clientLastSeen = new();
    private readonly LinkedList<string> _recentFiles = new();
    private DateTime _filesDay = DateTime.MinValue;
    private int _filesServedToday;

    public void RecordRequest(string clientAddress)
    {
        lock (_lock)
        {
            var now = _now();
            _requests.Enqueue((now, clientAddress));
            _clientLastSeen[clientAddress] = now;
            if (_clientLastSeen.Count > MaxRecentItems)
            {
                _clientLastSeen.Remove(_clientLastSeen.OrderBy(x => x.Value).First().Key);
            }

            Prune(now);
        }
    }

    public void RecordTraffic(long bytes)
    {
        lock (_lock)
        {
            var now = _now();
            var second = ToSecond(now);
            _bytesBySecond[second] = _bytesBySecond.TryGetValue(second, out var sent) ? sent + bytes : bytes;
            Prune(now);
        }
    }

    public void RecordFileServed(string path, string clientAddress)
    {
        lock (_lock)
        {
            var now = _now();
            ResetDayIfNeeded(now);
            _filesServedToday++;
            _recentFiles.AddFirst($"{now:HH:mm:ss}  {path}  {clientAddress}");
            if (_recentFiles.Count > MaxRecentItems)
            {
                _recentFiles.RemoveLast();
            }
        }
    }

    public ServerStatisticsSnapshot GetSnapshot(bool isRunning)
    {
        lock (_lock)
        {
            var now = _now();
            Prune(now);
            ResetDayIfNeeded(now);

            var nowSecond = ToSecond(now);
            var history = Enumerable.Range(0, WindowSeconds)
                .Select(offset => nowSecond - WindowSeconds + 1 + offset)
                .Select(second => new TrafficPoint
                {
                    TimestampUtc = new DateTime(second * TimeSpan.TicksPerSecond, DateTimeKind.Local).ToUniversalTime(),
                    BytesPerSecond = _bytesBySecond.TryGetValue(second, out var sent) ? sent : 0
                })
                .ToList();

            return new ServerStatisticsSnapshot
            {
                RequestsPerMinute = isRunning ? _requests.Count : 0,
                OnlineClientsCount = isRunning ? _requests.Select(x => x.Client).Distinct().Count() : 0,
                CurrentTrafficBytesPerSecond = isRunning
                    ? history.Skip(WindowSeconds - CurrentTrafficSeconds).Sum(x => x.BytesPerSecond) / (double)CurrentTrafficSeconds
                    : 0,
                FilesServedToday = _filesServedToday,
                TrafficHistory = history,
                RecentClients = _clientLastSeen.OrderByDescending(x => x.Value).Select(x => $"{x.Key}  {x.Value:HH:mm:ss}").ToList(),
                RecentFiles = [.. _recentFiles]
            };
        }
    }

    private static long ToSecond(DateTime time) => time.Ticks / TimeSpan.TicksPerSecond;

    private void Prune(DateTime now)
    {
        var windowStart = now.AddSeconds(-WindowSeconds);
        while (_requests.Count > 0 && _requests.Peek().Time <= windowStart)
        {
            _requests.Dequeue();
        }

        var firstSecond = ToSecond(now) - WindowSeconds + 1;
        foreach (var second in _bytesBySecond.Keys.Where(x => x < firstSecond).ToList())
        {
            _bytesBySecond.Remove(second);
        }
    }

    private void ResetDayIfNeeded(DateTime now)
    {
        if (now.Date != _filesDay)
        {
            _filesDay = now.Date;
            _filesServedToday = 0;
        }
    }
}
